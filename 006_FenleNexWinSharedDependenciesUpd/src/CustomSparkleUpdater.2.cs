using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    public class CustomSparkleUpdater : SparkleUpdater
    {
        public CustomSparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier)
            : base(appcastUrl, signatureVerifier)
        {
        }

        protected override async Task RunDownloadedInstaller(string downloadFilePath)
        {
            string executableName = RestartExecutableName;
            string workingDir = RestartExecutablePath;
            bool isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
            bool isMacOS = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
            string scriptExtension = isWindows ? ".cmd" : ".sh";
            string batchFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + scriptExtension);

            string installerCmd;
            try
            {
                installerCmd = GetInstallerCommand(downloadFilePath);
                if (!string.IsNullOrWhiteSpace(CustomInstallerArguments))
                {
                    installerCmd += " " + CustomInstallerArguments;
                }
            }
            catch (InvalidDataException)
            {
                UIFactory?.ShowUnknownInstallerFormatMessage(downloadFilePath);
                RaiseInstallUpdateFailed(InstallUpdateFailureReason.InstallerFormatUnknown, downloadFilePath);
                return;
            }

            string processId = ProcessIDToKillBeforeInstallerRuns;
            string killCommand = "";
            if (ShouldKillParentProcessWhenStartingInstaller && !string.IsNullOrWhiteSpace(processId))
            {
                killCommand = isWindows ? $"taskkill /F /PID {processId}" : $"kill {processId}";
            }

            string relaunchAfterUpdate = "";
            if (RelaunchAfterUpdate)
            {
                relaunchAfterUpdate = $"\"{Path.Combine(workingDir, executableName)}\"";
            }

            // Write the helper script that runs the installer
            using (FileStream stream = new FileStream(batchFilePath, FileMode.Create,
                    FileAccess.ReadWrite, FileShare.None, 4096, true))
            using (StreamWriter write = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                if (isWindows)
                {
                    await write.WriteAsync($"@echo off\r\n{killCommand}\r\n{installerCmd}\r\n{relaunchAfterUpdate}\r\n");
                    write.Close();
                }
                else
                {
                    await write.WriteAsync("#!/bin/sh\n");
                    await write.WriteAsync($"{killCommand}\n{installerCmd}\n{relaunchAfterUpdate}\n");
                    write.Close();
                }
            }

            bool started = true;
            if (isWindows)
            {
                _installerProcess = new Process()
                {
                    StartInfo =
                    {
                        FileName = batchFilePath,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };

                if (RaiseInstallerProcessAboutToStart(_installerProcess, downloadFilePath))
                {
                    _installerProcess.Start();
                }
                else
                {
                    started = false;
                    RaiseInstallUpdateFailed(InstallUpdateFailureReason.InstallerFailedToStart, downloadFilePath);
                }
            }
            else
            {
                string extension = Path.GetExtension(downloadFilePath);
                bool waitForExit = !(isMacOS && DoExtensionsMatch(extension, ".pkg"))
                    && ShouldKillParentProcessWhenStartingInstaller;
                started = Exec(batchFilePath, waitForExit, downloadFilePath);
                if (!started)
                {
                    RaiseInstallUpdateFailed(InstallUpdateFailureReason.InstallerFailedToStart, downloadFilePath);
                }
            }

            if (started && ShouldKillParentProcessWhenStartingInstaller)
            {
                await QuitApplication();
            }
        }

        protected bool Exec(string command, bool waitForExit, string downloadFilePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(command))
                {
                    return false;
                }

                _installerProcess = new Process()
                {
                    StartInfo =
                    {
                        FileName = "/bin/sh",
                        Arguments = $"\"{command}\"",
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };

                if (!RaiseInstallerProcessAboutToStart(_installerProcess, downloadFilePath))
                {
                    return false;
                }

                _installerProcess.Start();
                if (waitForExit)
                {
                    _installerProcess.WaitForExit();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void RaiseInstallUpdateFailed(InstallUpdateFailureReason reason, string downloadFilePath)
        {
            FieldInfo? eventField = typeof(SparkleUpdater).GetField(nameof(InstallUpdateFailed),
                    BindingFlags.Instance | BindingFlags.NonPublic);
            MulticastDelegate? handler = eventField?.GetValue(this) as MulticastDelegate;
            if (handler == null)
            {
                return;
            }
            handler.DynamicInvoke(new object[] { reason, downloadFilePath });
        }

        private bool RaiseInstallerProcessAboutToStart(Process process, string downloadFilePath)
        {
            FieldInfo? eventField = typeof(SparkleUpdater).GetField(nameof(InstallerProcessAboutToStart),
                    BindingFlags.Instance | BindingFlags.NonPublic);
            MulticastDelegate? handler = eventField?.GetValue(this) as MulticastDelegate;
            if (handler == null)
            {
                return true;
            }

            object? result = handler.DynamicInvoke(new object[] { process, downloadFilePath });
            if (result is bool shouldStart)
            {
                return shouldStart;
            }
            return true;
        }
    }
}
