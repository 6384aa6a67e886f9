// Stand-in for NetSparkleUpdater's interfaces, with only the members the update controller and its WPF dialog implement or use.
using NetSparkleUpdater.Events;

namespace NetSparkleUpdater.Interfaces
{
    public interface ISignatureVerifier
    {
        /// <summary>True when the file may be used under the verifier's security mode.</summary>
        bool VerifySignatureOfFile(string signature, string filePath);
    }

    public interface IAppCastDataDownloader
    {
        Task<string?> DownloadAndGetAppCastDataAsync(string url);
    }

    public interface IAssemblyAccessor
    {
        string? AssemblyCopyright { get; }
        string? AssemblyTitle { get; }
        string? AssemblyProduct { get; }
        string? AssemblyDescription { get; }
        string? AssemblyCompany { get; }
    }

    /// <summary>Makes the windows of the update flow and shows its messages.</summary>
    public interface IUIFactory
    {
        ICheckingForUpdates ShowCheckingForUpdates();
        IUpdateAvailable CreateUpdateAvailableWindow(List<AppCastItem> updates, ISignatureVerifier signatureVerifier, string currentVersion = "", string appName = "the application", bool isUpdateAlreadyDownloaded = false);
        IDownloadProgress CreateProgressWindow(string downloadTitle, string actionButtonTitleAfterDownload);
        void ShowVersionIsUpToDate();
        void ShowCannotDownloadAppcast(string appcastUrl);
        void ShowDownloadErrorMessage(string message, string appcastUrl);
        void ShowUnknownInstallerFormatMessage(string downloadFileName);
        void ResetSkipThisVersion();
        void Shutdown();
    }

    public interface ICheckingForUpdates
    {
        void Show();
    }

    public interface IUpdateAvailable
    {
        event UserRespondedToUpdate UserResponded;
        void HideReleaseNotes();
        void HideRemindMeLaterButton();
        void HideSkipButton();
        void Show();
    }

    public interface IDownloadProgress
    {
        event DownloadInstallEventHandler DownloadProcessCompleted;
        void OnDownloadProgressChanged(object sender, ItemDownloadProgressEventArgs args);
        void FinishedDownloadingFile(bool isDownloadedFileValid);
        bool DisplayErrorMessage(string errorMessage);
        void Show();
        void Close();
    }
}
