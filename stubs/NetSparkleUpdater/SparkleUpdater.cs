// Stand-in for NetSparkleUpdater's updater, with only the members the update controller and
// its WPF dialog use: it reads the app cast, compares its versions with the reference
// assembly's, drives the update UI, downloads the update file, checks its signature and hands the
// file to RunDownloadedInstaller.
using System.Diagnostics;
using System.Reflection;
using NetSparkleUpdater.AppCastHandlers;
using NetSparkleUpdater.Downloaders;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater
{
    public class UpdateInfo
    {
        public UpdateInfo(UpdateStatus status, List<AppCastItem> updates)
        {
            Status = status;
            Updates = updates;
        }

        public UpdateStatus Status { get; }
        /// <summary>Every item of the app cast, newest first, older and running versions included.</summary>
        public List<AppCastItem> Updates { get; }
    }

    public class LogWriter
    {
        private readonly LogWriterOutputMode _outputMode;

        public LogWriter(LogWriterOutputMode outputMode)
        {
            _outputMode = outputMode;
        }

        public void PrintMessage(string message, params object[] arguments)
        {
            string text = "netsparkle: " + string.Format(message, arguments);
            if (_outputMode.HasFlag(LogWriterOutputMode.Console)) Console.WriteLine(text);
            if (_outputMode.HasFlag(LogWriterOutputMode.Trace)) Trace.WriteLine(text);
        }
    }

    public abstract class SparkleUpdater : IDisposable
    {
        private readonly string _appcastUrl;
        private readonly ISignatureVerifier _signatureVerifier;
        private readonly Version _currentVersion;
        private readonly CancellationTokenSource _downloadCancellation = new();
        private string _downloadFilePath;
        private bool _isDownloadedFileValid;
        protected Process _installerProcess;

        public SparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier)
            : this(appcastUrl, signatureVerifier, Assembly.GetEntryAssembly()?.Location)
        {
        }

        /// <summary>The versions of the app cast are compared with referenceAssembly's.</summary>
        public SparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier, string referenceAssembly)
        {
            _appcastUrl = appcastUrl;
            _signatureVerifier = signatureVerifier;
            _currentVersion = File.Exists(referenceAssembly)
                ? AssemblyName.GetAssemblyName(referenceAssembly).Version
                : Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0);
        }

        public event InstallUpdateFailedEventHandler InstallUpdateFailed;
        public event InstallerProcessAboutToStartEventHandler InstallerProcessAboutToStart;

        public LogWriter LogWriter { get; set; } = new LogWriter(LogWriterOutputMode.Trace);
        public IUIFactory UIFactory { get; set; }
        public IAppCastDataDownloader AppCastDataDownloader { get; set; } = new WebAppCastDownloader();
        public string CustomInstallerArguments { get; set; } = string.Empty;
        public string RestartExecutableName { get; set; } = Path.GetFileName(Environment.ProcessPath) ?? string.Empty;
        public string RestartExecutablePath { get; set; } = AppContext.BaseDirectory;
        public bool RelaunchAfterUpdate { get; set; }
        public bool ShouldKillParentProcessWhenStartingInstaller { get; set; } = true;
        public string ProcessIDToKillBeforeInstallerRuns { get; set; } = Environment.ProcessId.ToString();
        /// <summary>The folder the update file is downloaded to.</summary>
        public string TmpDownloadFilePath { get; set; } = Path.GetTempPath();

        /// <summary>Reads the app cast; no UI is shown.</summary>
        public async Task<UpdateInfo> CheckForUpdatesQuietly()
        {
            try
            {
                List<AppCastItem> items = AppCastReader.Read(await AppCastDataDownloader.DownloadAndGetAppCastDataAsync(_appcastUrl));
                bool newer = items.Any(x => Version.Parse(x.Version) > _currentVersion);
                return new UpdateInfo(newer ? UpdateStatus.UpdateAvailable : UpdateStatus.UpdateNotAvailable, items);
            }
            catch (Exception e)
            {
                LogWriter?.PrintMessage("Cannot read the app cast {0}: {1}", _appcastUrl, e.Message);
                return new UpdateInfo(UpdateStatus.CouldNotDetermine, null);
            }
        }

        /// <summary>
        /// Reads the app cast with the checking window shown, then shows the newer versions, the
        /// up-to-date message or the error. The download starts when the user chooses to install.
        /// </summary>
        public async Task<UpdateInfo> CheckForUpdatesAtUserRequest()
        {
            UIFactory?.ShowCheckingForUpdates().Show();
            UpdateInfo updateInfo = await CheckForUpdatesQuietly();
            if (updateInfo.Status == UpdateStatus.CouldNotDetermine)
            {
                UIFactory?.ShowCannotDownloadAppcast(_appcastUrl);
            }
            else if (updateInfo.Status == UpdateStatus.UpdateNotAvailable)
            {
                UIFactory?.ShowVersionIsUpToDate();
            }
            else if (UIFactory != null)
            {
                List<AppCastItem> newer = updateInfo.Updates.Where(x => Version.Parse(x.Version) > _currentVersion).ToList();
                IUpdateAvailable window = UIFactory.CreateUpdateAvailableWindow(newer, _signatureVerifier, _currentVersion.ToString());
                window.UserResponded += OnUserResponded;
                window.Show();
            }
            return updateInfo;
        }

        protected abstract Task RunDownloadedInstaller(string downloadFilePath);

        /// <summary>The command line that runs the installer file; InvalidDataException for an unknown kind.</summary>
        protected string GetInstallerCommand(string downloadFilePath)
        {
            string extension = Path.GetExtension(downloadFilePath);
            if (DoExtensionsMatch(extension, ".exe")) return $"\"{downloadFilePath}\"";
            if (DoExtensionsMatch(extension, ".msi")) return $"msiexec /i \"{downloadFilePath}\"";
            if (DoExtensionsMatch(extension, ".msp")) return $"msiexec /p \"{downloadFilePath}\"";
            throw new InvalidDataException($"Unknown installer format: {downloadFilePath}");
        }

        protected bool DoExtensionsMatch(string extension, string otherExtension)
        {
            return string.Equals(extension, otherExtension, StringComparison.OrdinalIgnoreCase);
        }

        protected Task QuitApplication()
        {
            UIFactory?.Shutdown();
            return Task.CompletedTask;
        }

        private void OnUserResponded(object sender, UpdateResponseEventArgs e)
        {
            if (e.Result == UpdateAvailableResult.InstallUpdate)
            {
                _ = DownloadUpdate(e.UpdateItem);
            }
        }

        private async Task DownloadUpdate(AppCastItem item)
        {
            IDownloadProgress progress = UIFactory.CreateProgressWindow(item.Title, "Install");
            progress.DownloadProcessCompleted += OnDownloadProcessCompleted;
            progress.Show();
            Uri downloadUri = new Uri(item.DownloadLink);
            _downloadFilePath = Path.Combine(TmpDownloadFilePath, Path.GetFileName(downloadUri.LocalPath));
            try
            {
                await DownloadFile(downloadUri, progress, _downloadCancellation.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception e)
            {
                LogWriter?.PrintMessage("Cannot download {0}: {1}", item.DownloadLink, e.Message);
                UIFactory.ShowDownloadErrorMessage(e.Message, _appcastUrl);
                return;
            }

            _isDownloadedFileValid = _signatureVerifier.VerifySignatureOfFile(item.DownloadSignature, _downloadFilePath);
            if (!_isDownloadedFileValid)
            {
                File.Delete(_downloadFilePath);
            }
            progress.FinishedDownloadingFile(_isDownloadedFileValid);
            if (!_isDownloadedFileValid)
            {
                progress.DisplayErrorMessage($"The signature of {Path.GetFileName(_downloadFilePath)} is not valid.");
            }
        }

        private async Task DownloadFile(Uri uri, IDownloadProgress progress, CancellationToken token)
        {
            using var client = new HttpClient();
            using HttpResponseMessage? response = uri.IsFile ? null : await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, token);
            response?.EnsureSuccessStatusCode();
            using Stream source = uri.IsFile ? File.OpenRead(uri.LocalPath) : await response.Content.ReadAsStreamAsync(token);
            long length = uri.IsFile ? source.Length : response.Content.Headers.ContentLength ?? 0;
            using FileStream target = File.Create(_downloadFilePath);
            byte[] buffer = new byte[81920];
            long done = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, token)) > 0)
            {
                await target.WriteAsync(buffer.AsMemory(0, read), token);
                done += read;
                if (length > 0) progress.OnDownloadProgressChanged(this, new ItemDownloadProgressEventArgs((int)(done * 100 / length)));
            }
        }

        private async void OnDownloadProcessCompleted(object sender, DownloadInstallEventArgs e)
        {
            if (!e.ShouldInstall)
            {
                _downloadCancellation.Cancel();
                (sender as IDownloadProgress)?.Close();
            }
            else if (_isDownloadedFileValid)
            {
                await RunDownloadedInstaller(_downloadFilePath);
            }
        }

        public void Dispose()
        {
            _downloadCancellation.Dispose();
        }
    }
}
