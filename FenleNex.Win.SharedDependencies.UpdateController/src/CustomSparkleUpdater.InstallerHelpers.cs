/*
 * Adds installer helpers to the NetSparkle updater. One helper builds a platform-specific script
 * that can kill the running process, runs the installer and can relaunch the app. Another starts a
 * command through /bin/sh. Before that process starts, subscribers to the base class's
 * InstallerProcessAboutToStart event are called through reflection and can cancel the start. A
 * second reflection helper raises InstallUpdateFailed the same way, and any exception while
 * starting is sent to Sentry and becomes a false result.
 */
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
using Sentry;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    public partial class CustomSparkleUpdater : SparkleUpdater
    {
        public CustomSparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier)
            : base(appcastUrl, signatureVerifier)
        {
        }

        public CustomSparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier, string referenceAssembly)
            : base(appcastUrl, signatureVerifier, referenceAssembly)
        {
        }

        /// <summary>
        /// The helper script that runs the installer: on Windows a .cmd, elsewhere a shell script.
        /// It kills the application first when asked to, and relaunches it afterwards when asked to.
        /// </summary>
        private string BuildInstallerScript(string installerCmd, bool isWindows, bool isMacOS, string downloadFilePath)
        {
            string executableName = RestartExecutableName;
            string workingDir = RestartExecutablePath;

            string processId = ProcessIDToKillBeforeInstallerRuns;
            string killCommand = "";
            // No kill line is written unless killing is enabled and a process ID is set; if it is
            // skipped, an empty line stays in its place.
            if (ShouldKillParentProcessWhenStartingInstaller && !string.IsNullOrWhiteSpace(processId))
            {
                // Windows uses taskkill /F to force the stop, while elsewhere plain kill sends its
                // default signal.
                killCommand = isWindows ? $"taskkill /F /PID {processId}" : $"kill {processId}";
            }

            string relaunchAfterUpdate = "";
            if (RelaunchAfterUpdate)
            {
                string restartPath = Path.Combine(workingDir, executableName);
                // For example, directory C:\App and name App.exe give start "" "C:\App\App.exe";
                // the empty quoted argument is the window title, so the path is read as the
                // program.
                relaunchAfterUpdate = isWindows
                    ? $"start \"\" \"{restartPath}\""
                    : $"\"{restartPath}\" &";
            }

            if (isWindows)
            {
                // Windows lines end in CRLF and the others in LF, and the order is always kill,
                // then install, then relaunch.
                return $"@echo off\r\n{killCommand}\r\n{installerCmd}\r\n{relaunchAfterUpdate}\r\n";
            }
            return "#!/bin/sh\n" + $"{killCommand}\n{installerCmd}\n{relaunchAfterUpdate}\n";
        }

        protected bool Exec(string command, bool waitForExit, string downloadFilePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(command))
                {
                    return false;
                }

                // The whole command is quoted into one /bin/sh argument, with shell execution off
                // and no window.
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

                // A handler returning false stops things before Start, so nothing runs and the
                // caller gets false.
                if (!RaiseInstallerProcessAboutToStart(_installerProcess, downloadFilePath))
                {
                    return false;
                }

                _installerProcess.Start();
                // Without waiting, true only means the process started, not that the installer
                // succeeded.
                if (waitForExit)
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

        private void RaiseInstallUpdateFailed(InstallUpdateFailureReason reason, string downloadFilePath)
        {
            // An event can only be invoked by its declaring class, so the private field backing it
            // is read by name; if that field is missing or has no subscribers, nothing is raised.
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

            // With several subscribers, the value returned is the last handler's; a null or
            // non-bool result counts as permission to start.
            object? result = handler.DynamicInvoke(new object[] { process, downloadFilePath });
            if (result is bool shouldStart)
            {
                return shouldStart;
            }
            return true;
        }
    }
}
