// Stand-in for NetSparkleUpdater's event types, with only the members the update controller and its WPF dialog use.
using System.Diagnostics;
using NetSparkleUpdater.Enums;

namespace NetSparkleUpdater.Events
{
    public delegate void UserRespondedToUpdate(object sender, UpdateResponseEventArgs e);

    public delegate void DownloadInstallEventHandler(object sender, DownloadInstallEventArgs e);

    public delegate void InstallUpdateFailedEventHandler(InstallUpdateFailureReason reason, string downloadFilePath);

    /// <summary>Returning false keeps the installer from starting.</summary>
    public delegate bool InstallerProcessAboutToStartEventHandler(Process process, string downloadFilePath);

    public class UpdateResponseEventArgs : EventArgs
    {
        public UpdateResponseEventArgs(UpdateAvailableResult result, AppCastItem item)
        {
            Result = result;
            UpdateItem = item;
        }

        public UpdateAvailableResult Result { get; }
        public AppCastItem UpdateItem { get; }
    }

    public class DownloadInstallEventArgs : EventArgs
    {
        public DownloadInstallEventArgs(bool shouldInstall)
        {
            ShouldInstall = shouldInstall;
        }

        public bool ShouldInstall { get; }
    }

    public class ItemDownloadProgressEventArgs : EventArgs
    {
        public ItemDownloadProgressEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; }
    }
}
