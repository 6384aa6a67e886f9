/*
 * Base for NetSparkle update windows: one abstract class implements the library's factory,
 * checking, update-available and download-progress interfaces plus IUpdateUI, keeps the state
 * those roles share, and leaves all drawing to subclasses. The explicit IUpdateAvailable hide
 * members forward to abstract Base-suffixed methods. Subclasses report the user's choice and the
 * end of a download through the protected raisers, which wrap the result with CurrentItem, or the
 * install flag, into NetSparkle event args.
 */
using NetSparkleUpdater;
using NetSparkleUpdater.AppCastHandlers;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using FenleNex.Win.SharedDependencies.UpdateController.Interfaces;
using FenleNex.Win.SharedDependencies.UpdateController.Types;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    /// <summary>
    /// Because every role is implemented on this one type, the fields and properties below are
    /// shared by whichever role an instance plays.
    /// </summary>
    public abstract class UpdateUIBase : IUpdateUI, IUIFactory, ICheckingForUpdates, IUpdateAvailable, IDownloadProgress
    {
        protected string _applicationName;
        protected Version _applicationVersion;
        private bool _showBanner;
        private bool _isUpdaterUpdate;
        private bool _isUpdatingFenleNex;
        private string _percentPositivePattern;
        private string _percentNegativePattern;
        public event EventHandler UpdatesUIClosing;
        private UpdateAvailableResult _result;
        /// <summary>
        /// Sent with each response raised by OnUserResponded; it stays null until assigned.
        /// </summary>
        private AppCastItem _currentItem;
        public event UserRespondedToUpdate UserResponded;
        public event DownloadInstallEventHandler DownloadProcessCompleted;

        /// <summary>
        /// The version shown as the installed one is the entry assembly's, as the controller
        /// compares it against the feeds.
        /// </summary>
        protected UpdateUIBase(string applicationName)
        {
            _applicationName = applicationName;
            // GetEntryAssembly can return null, for example when the process was started from
            // unmanaged code; the null-conditional then leaves _applicationVersion null instead of
            // throwing.
            _applicationVersion = Assembly.GetEntryAssembly()?.GetName().Version;
        }

        public bool ShowBanner
        {
            get => _showBanner;
            set => _showBanner = value;
        }

        public bool IsUpdaterUpdate
        {
            get => _isUpdaterUpdate;
            set => _isUpdaterUpdate = value;
        }

        public bool IsUpdatingFenleNex
        {
            get => _isUpdatingFenleNex;
            set => _isUpdatingFenleNex = value;
        }

        public string PercentPositivePattern
        {
            get => _percentPositivePattern;
            set => _percentPositivePattern = value;
        }

        public string PercentNegativePattern
        {
            get => _percentNegativePattern;
            set => _percentNegativePattern = value;
        }

        public UpdateAvailableResult Result
        {
            get => _result;
            set => _result = value;
        }

        public AppCastItem CurrentItem
        {
            get => _currentItem;
            set => _currentItem = value;
        }

        /// <summary>
        /// Explicit implementations are reachable only through an IUpdateAvailable reference; each
        /// forwards to an abstract Base method that subclasses implement instead.
        /// </summary>
        void IUpdateAvailable.HideReleaseNotes()
        {
            HideReleaseNotesBase();
        }

        void IUpdateAvailable.HideRemindMeLaterButton()
        {
            HideRemindMeLaterButtonBase();
        }

        void IUpdateAvailable.HideSkipButton()
        {
            HideSkipButtonBase();
        }

        protected void OnUserResponded(UpdateAvailableResult result)
        {
            // Nothing is raised when no handler is attached; the args take CurrentItem as it is at
            // this call, so an item assigned afterwards is not seen by handlers.
            UserResponded?.Invoke(this, new UpdateResponseEventArgs(result, CurrentItem));
        }

        protected void OnDownloadProcessCompleted(bool shouldInstall)
        {
            // Handlers learn only whether to install; no item is attached to these args.
            DownloadProcessCompleted?.Invoke(this, new DownloadInstallEventArgs(shouldInstall));
        }

        /// <summary>
        /// Four parts are shown when the other version differs only in its revision, so the two
        /// can be told apart.
        /// </summary>
        protected string FormatVersion(Version version, Version? other)
        {
            bool sameBuild = other != null && version.Major == other.Major && version.Minor == other.Minor && version.Build == other.Build;
            return VersionFormatting.FormatVersion(version, sameBuild);
        }

        /// <summary>
        /// Forgets a skipped update, so the dialog opens again for it.
        /// </summary>
        public virtual void ResetSkipThisVersion()
        {
            // Only Result is reset here; the method is virtual so a subclass can clear more state
            // as well.
            Result = UpdateAvailableResult.None;
        }

        /// <summary>
        /// Every member from here on is abstract, so each concrete window supplies the dialogs,
        /// toasts, progress display, error messages and shutdown itself.
        /// </summary>
        public abstract void ShowVersionIsSkippedByUserRequest();

        public abstract ICheckingForUpdates ShowCheckingForUpdates();

        public abstract void FinishedDownloadingFile(bool isDownloadedFileValid);

        public abstract bool DisplayErrorMessage(string errorMessage);

        public abstract void Show();

        public abstract void OnDownloadProgressChanged(object sender, ItemDownloadProgressEventArgs args);

        public abstract void ShowUnknownInstallerFormatMessage(string downloadFileName);

        public abstract void Shutdown();

        public abstract void ShowDownloadErrorMessage(string message, string appcastUrl);

        public abstract IDownloadProgress CreateProgressWindow(string downloadTitle, string actionButtonTitleAfterDownload);

        /// <summary>
        /// Implementation behind IUpdateAvailable.HideSkipButton.
        /// </summary>
        public abstract void HideSkipButtonBase();

        public abstract void ShowVersionIsUpToDate();

        public abstract void BringToFront();

        public abstract void ShowToast(Action clickHandler);

        public abstract void SetDownloadAndInstallButtonEnabled(bool shouldBeEnabled);

        public abstract bool CanShowToastMessages();

        /// <summary>
        /// With only the updates and verifier passed, the window gets an empty current version and
        /// the name "the application".
        /// </summary>
        public abstract IUpdateAvailable CreateUpdateAvailableWindow(List<AppCastItem> updates, ISignatureVerifier signatureVerifier, string currentVersion = "", string appName = "the application", bool isUpdateAlreadyDownloaded = false);

        public abstract void ShowCannotDownloadAppcast(string appcastUrl);

        public abstract void Close();

        /// <summary>
        /// Implementation behind IUpdateAvailable.HideReleaseNotes.
        /// </summary>
        public abstract void HideReleaseNotesBase();

        /// <summary>
        /// Implementation behind IUpdateAvailable.HideRemindMeLaterButton.
        /// </summary>
        public abstract void HideRemindMeLaterButtonBase();
    }
}
