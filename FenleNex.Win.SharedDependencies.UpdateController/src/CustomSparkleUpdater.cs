/*
 * Replaces the updater's install step: it builds the command for the downloaded installer, writes
 * that command into a temporary script in TmpDownloadFilePath, and launches the script. On Windows
 * the script runs as a hidden .cmd process, and on other systems it goes through Exec. Each
 * failure is reported through RaiseInstallUpdateFailed. The application quits only when the
 * installer started and ShouldKillParentProcessWhenStartingInstaller is set.
 */
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    public partial class CustomSparkleUpdater : SparkleUpdater
    {
        /// <summary>
        /// The failure reasons this class hands to RaiseInstallUpdateFailed.
        /// </summary>
        private const InstallUpdateFailureReason UnknownInstallerFormatReason = InstallUpdateFailureReason.InstallerFormatUnknown;
        private const InstallUpdateFailureReason InstallerStartFailedReason = InstallUpdateFailureReason.InstallerFailedToStart;

        //This is the main part that actually installs the install items.
        protected override async Task RunDownloadedInstaller(string downloadFilePath)
        {
            bool isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
            bool isMacOS = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
            // A new GUID name keeps each run's script from overwriting an earlier one, and the
            // extension matches the platform's script type.
            string installerScriptPath = Path.Combine(TmpDownloadFilePath, Guid.NewGuid() + (isWindows ? ".cmd" : ".sh"));
            string installerCommand;
            try
            {
                installerCommand = GetInstallerCommand(downloadFilePath);
                // Custom arguments are appended after one space only when they hold non-whitespace
                // text; blank or null arguments leave the command unchanged.
                if (string.IsNullOrWhiteSpace(CustomInstallerArguments) == false)
                {
                    installerCommand += " " + CustomInstallerArguments;
                }
            }
            catch (InvalidDataException)
            {
                // An InvalidDataException while building the command counts as an unknown
                // installer format: the user is told, the failure is raised, and no script is
                // written or started.
                UIFactory?.ShowUnknownInstallerFormatMessage(downloadFilePath);
                RaiseInstallUpdateFailed(UnknownInstallerFormatReason, downloadFilePath);
                return;
            }

            // UTF8Encoding(false) writes no byte-order mark, so the file begins with the script
            // text itself; FileShare.None blocks other access while it is written.
            using (var fileStream = new FileStream(installerScriptPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, true))
            using (var writer = new StreamWriter(fileStream, new UTF8Encoding(false)))
            {
                await writer.WriteAsync(BuildInstallerScript(installerCommand, isWindows, isMacOS, downloadFilePath));
                writer.Close();
            }

            bool installerStarted = true;
            if (isWindows)
            {
                _installerProcess = new Process
                {
                    StartInfo =
                    {
                        FileName = installerScriptPath,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };
                // A false return cancels the launch, and that is reported the same way as a failed
                // start.
                if (RaiseInstallerProcessAboutToStart(_installerProcess, downloadFilePath))
                {
                    try
                    {
                        // An exception from Start is caught so that it becomes a reported failure
                        // instead of escaping the async method.
                        _installerProcess.Start();
                    }
                    catch (Exception)
                    {
                        installerStarted = false;
                        RaiseInstallUpdateFailed(InstallerStartFailedReason, downloadFilePath);
                    }
                }
                else
                {
                    installerStarted = false;
                    RaiseInstallUpdateFailed(InstallerStartFailedReason, downloadFilePath);
                }
            }
            else
            {
                bool waitForExit;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    waitForExit = false;
                }
                else
                {
                    string extension = Path.GetExtension(downloadFilePath);
                    // A macOS .pkg always gives false. Any other macOS file gives the value of
                    // ShouldKillParentProcessWhenStartingInstaller.
                    waitForExit = !(isMacOS && DoExtensionsMatch(extension, ".pkg"))
                        && ShouldKillParentProcessWhenStartingInstaller;
                }
                // On Linux the script is launched without waiting for it to finish; on other
                // non-Windows systems the wait follows
                // ShouldKillParentProcessWhenStartingInstaller, except for a macOS package.
                installerStarted = Exec(installerScriptPath, waitForExit, downloadFilePath);
                // Exec's return value is the only start signal on non-Windows systems.
                if (!installerStarted)
                {
                    RaiseInstallUpdateFailed(InstallerStartFailedReason, downloadFilePath);
                }
            }

            // Quitting only after a confirmed start keeps the application running when no
            // installer was launched.
            if (installerStarted && ShouldKillParentProcessWhenStartingInstaller)
            {
                await QuitApplication();
            }
        }
    }
}
