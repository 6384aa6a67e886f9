using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using Newtonsoft.Json;
using Sentry;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using RuntimeInformation = System.Runtime.InteropServices.RuntimeInformation;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    public class CustomSparkleUpdater : SparkleUpdater
    {
        protected override async Task RunDownloadedInstaller(string downloadFilePath)
        {
            string executableName = RestartExecutableName;
            string workingDir = RestartExecutablePath;
            bool isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
            bool isMacOS = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

            string extension = isWindows ? ".cmd" : ".sh";
            string batchFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + extension);

            string installerCommand = GetInstallerCommand(downloadFilePath);
            if (!string.IsNullOrWhiteSpace(CustomInstallerArguments))
            {
                installerCommand += " " + CustomInstallerArguments;
            }

            // make sure we have command
            if (string.IsNullOrWhiteSpace(installerCommand))
            {
                UIFactory?.ShowUnknownInstallerFormatMessage(downloadFilePath);
                RaiseInstallUpdateFailed(InstallUpdateFailureReason.InstallerUnknownFormat, downloadFilePath);
                return;
            }

            string relaunchCommand = string.Empty;
            if (RelaunchAfterUpdate)
            {
                string restartPath = Path.Combine(workingDir, executableName);
                relaunchCommand = isWindows
                    ? $"start \"\" \"{restartPath}\""
                    : $"\"{restartPath}\" &";
            }

            using (var stream = new FileStream(batchFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, true))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                await writer.WriteLineAsync(installerCommand);
                await writer.WriteLineAsync(relaunchCommand);
                writer.Close();
            }

            // start the installation process here
            _installerProcess = new Process();
            _installerProcess.StartInfo.FileName = batchFilePath;
            _installerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            _installerProcess.StartInfo.UseShellExecute = false;
            _installerProcess.StartInfo.CreateNoWindow = true;

            if (!RaiseInstallerProcessAboutToStart(_installerProcess, downloadFilePath)) return;

            var success = true;
            if (isWindows)
            {
                try
                {
                    _installerProcess.Start();
                }
                catch (Exception)
                {
                    success = false;
                    RaiseInstallUpdateFailed(InstallUpdateFailureReason.InstallerAccessFailed, downloadFilePath);
                }
            }
            else
            {
                var ShouldKillParentProcessWhenStartingInstaller = isMacOS ? false : this.ShouldKillParentProcessWhenStartingInstaller;
                success = Exec(batchFilePath, ShouldKillParentProcessWhenStartingInstaller, downloadFilePath);
                if (!success)
                {
                    RaiseInstallUpdateFailed(InstallUpdateFailureReason.InstallerAccessFailed, downloadFilePath);
                }
            }

            if (success && this.ShouldKillParentProcessWhenStartingInstaller)
            {
                await QuitApplication();
            }
        }

        public bool Exec(string appFullPathName, bool ShouldKillParentProcessWhenStartingInstaller1, string downloadFilePath)
        {
            string escapedPath = appFullPathName.Replace("\"", "\\\"");
            _installerProcess.StartInfo.FileName = "/bin/sh";
            _installerProcess.StartInfo.Arguments = $"\"{escapedPath}\"";
            try
            {
                _installerProcess.Start();
                if (ShouldKillParentProcessWhenStartingInstaller1)
                {
                    _installerProcess.WaitForExit();
                }
                return true;
            }
            catch (Exception exp)
            {
                SentrySdk.CaptureException(exp);
                return false;
            }
        }

        private bool RaiseInstallerProcessAboutToStart(Process process, string downloadFilePath)
        {
            FieldInfo field = typeof(SparkleUpdater).GetField(nameof(InstallerProcessAboutToStart), BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null)
            {
                return true;
            }
            var handler = field.GetValue(this) as MulticastDelegate;
            if (handler == null)
            {
                return true;
            }
            object result = handler.DynamicInvoke(process, downloadFilePath);
            if (result is bool)
            {
                bool shouldStart = (bool)result;
                return shouldStart;
            }
            return true;
        }

        private void RaiseInstallUpdateFailed(InstallUpdateFailureReason reason, string downloadFilePath)
        {
            FieldInfo field = typeof(SparkleUpdater).GetField(nameof(InstallUpdateFailed), BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null)
            {
                return;
            }
            var handler = field.GetValue(this) as MulticastDelegate;
            if (handler == null)
            {
                return;
            }
            handler.DynamicInvoke(reason, downloadFilePath);
        }
    }
}
