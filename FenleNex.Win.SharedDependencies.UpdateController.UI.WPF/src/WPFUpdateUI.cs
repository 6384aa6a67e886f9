/*
 * Serves as NetSparkle's update UI and as the view model of UpdateDialog. The checking,
 * update-available and progress factory methods all return this same object. Each method changes
 * Title, Description, DownloadProgress or CurrentUpdateState, and the XAML triggers on
 * CurrentUpdateState then show or hide the spinners, progress row and buttons. The usual order is
 * ShowCheckingForUpdates and Show, then CreateUpdateAvailableWindow, which fills in the
 * description and release notes, then a user choice through InvokeUserResponse, then download
 * progress, then Done and InstallUpdate or CancelUpdate. The _visible flag and the stored Result
 * control when the dialog opens and closes, and every window call goes through the captured
 * dispatcher.
 */
using log4net;
using log4net.Config;
using FenleNex.Win.SharedDependencies.UpdateController.Localization;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace FenleNex.Win.SharedDependencies.UpdateController.UI.WPF
{
    public class WPFUpdateUI : UpdateUIBase, INotifyPropertyChanged
    {
        #region Attributes
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created once in the constructor and reused for the object's whole life; every state
        /// change shows up in this one window.
        /// </summary>
        private UpdateDialog _updateDialog;
        private UpToDateDialog _upToDateDialog;
        /// <summary>
        /// Set when a dialog is shown and cleared only in CloseUpdateDialog. It stops
        /// ShowUpdateDialog from opening the window again, and CloseUpdateDialog requires it to be
        /// set.
        /// </summary>
        private bool _visible;
        /// <summary>
        /// All Show and Close calls on the windows go through this dispatcher, so callers on other
        /// threads still reach the windows on their UI thread.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;

        private string _title;
        private string _description;
        private BitmapImage _applicationLogo;
        /// <summary>
        /// Both panels start collapsed, so neither appears until ShowUpdateDialog or
        /// SetLatestUpdate switches one of them on.
        /// </summary>
        private Visibility _checkUpdatesVisibility = Visibility.Collapsed;
        private Visibility _updatesAvailableVisibility = Visibility.Collapsed;
        private FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState _currentUpdateState;
        private int _downloadProgress;
        #endregion Attributes

        #region Constructor

        /// <summary>
        /// Create the UI Update dialog
        /// </summary>
        public WPFUpdateUI(string applicationName, BitmapImage applicationLogo, System.Windows.Threading.Dispatcher dispatcher, string windowsWebView2UserDataFolder = null) : base(applicationName)
        {
            _applicationLogo = applicationLogo;
            _dispatcher = dispatcher;
            // The dialog is bound to this object immediately, so every property change below
            // reaches its bindings.
            _updateDialog = new UpdateDialog(_applicationName, windowsWebView2UserDataFolder);
            _updateDialog.DataContext = this; 
            _upToDateDialog = new UpToDateDialog();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Bound to the window title and to both title blocks. Like the other setters, it raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (value != _title)
                {
                    _title = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (value != _description)
                {
                    _description = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public BitmapImage ApplicationLogo
        {
            get => _applicationLogo;
            set
            {
                if (value != _applicationLogo)
                {
                    _applicationLogo = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The XAML triggers compare this value against the member names UpdateAvailable,
        /// Downloading, Done, Checking, UpToDate and Error, so renaming one of them silently breaks
        /// the matching visibility rule.
        /// </summary>
        public FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState CurrentUpdateState
        {
            get => _currentUpdateState;
            set
            {
                if (value != _currentUpdateState)
                {
                    _currentUpdateState = value;
                    _logger.Debug($"New UpdateState = {_currentUpdateState}");
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Bound to a ProgressBar with a range of 0 to 100 and to the percentage text.
        /// </summary>
        public int DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                if (value != _downloadProgress)
                {
                    _downloadProgress = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged even when the value is
        /// unchanged.
        /// </summary>
        public Visibility CheckUpdatesVisibility
        {
            get => _checkUpdatesVisibility;
            set
            {
                _checkUpdatesVisibility = value;
                NotifyPropertyChanged();
            }
        }

        public Visibility UpdatesAvailableVisibility
        {
            get => _updatesAvailableVisibility;
            set
            {
                _updatesAvailableVisibility = value;
                NotifyPropertyChanged();
            }
        }
        #endregion Properties

        #region Base Methods Overrides

        public override bool CanShowToastMessages()
        {
            return true;
        }

        /// <summary>
        /// Create the Update Progress bar dialog
        /// </summary>
        public override IDownloadProgress CreateProgressWindow(string downloadTitle, string actionButtonTitleAfterDownload)
        {
            // Both arguments are ignored. Switching to Downloading shows the progress row, spinner
            // and Cancel button and hides Remind me later and Download.
            CurrentUpdateState = FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.Downloading;
            return this;
        }

        /// <summary>
        /// Create the Updates available dialog 
        /// </summary>
        public override IUpdateAvailable CreateUpdateAvailableWindow(List<AppCastItem> updates, ISignatureVerifier signatureVerifier, string currentVersion = "", string appName = "the application", bool isUpdateAlreadyDownloaded = false)
        {
            // Only updates is used; the version, name and download flags passed in are ignored.
            Title = string.Format(Localized.UpdateAvailable, _applicationName);
            CurrentUpdateState = FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.UpdateAvailable;
            // Runs after the state change so the description and release notes are filled in while
            // the buttons for UpdateAvailable are visible.
            SetLatestUpdate(updates);
            return this;
        }

        public override void ShowCannotDownloadAppcast(string appcastUrl)
        {
            Title = Localized.ErrorGeneralError;
            // The Error state shows the OK button of the check panel, which leads to CancelUpdate
            // and closes the dialog.
            Description = string.Format(Localized.CannotDownloadAppcast, _applicationName.ToLower());
            CurrentUpdateState = FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.Error;
        }

        /// <summary>
        /// Create the Checking for updates dialog
        /// </summary>
        public override ICheckingForUpdates ShowCheckingForUpdates()
        {
            Title = Localized.CheckingUpdates;
            // Checking makes the CheckingRing spinner visible.
            CurrentUpdateState = FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.Checking;
            return this;
        }

        /// <summary>
        /// Only the text changes; the state stays the same, so the same buttons remain visible.
        /// </summary>
        public override void ShowDownloadErrorMessage(string message, string appcastUrl)
        {
            Description = message;
        }

        public override void ShowToast(Action clickHandler)
        {
            //Not implemented
        }

        public override void ShowUnknownInstallerFormatMessage(string downloadFileName)
        {
            Description = string.Format(Localized.UnknownInstallerFormatMessage, downloadFileName);
        }

        public override void ShowVersionIsSkippedByUserRequest()
        {
            //Not implemented
        }

        public override void ShowVersionIsUpToDate()
        {
            Title = Localized.VersionIsUpToDateTitle;
            // Setting UpToDate here sends a later Show call to the second branch of
            // ShowUpdateDialog.
            Description = string.Format(Localized.VersionIsUpToDate, _applicationName, FormatVersion(_applicationVersion, null));
            CurrentUpdateState = FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.UpToDate;
        }

        public override void Shutdown()
        {
            // Shutdown is marshalled to the UI thread through the dispatcher.
            _dispatcher.Invoke(Application.Current.Shutdown);
        }

        /// <summary>
        /// The flag is ignored; this does the same as Show().
        /// </summary>
        public void Show(bool isOnMainThread)
        {
            ShowUpdateDialog();
        }

        public override void Show()
        {
            ShowUpdateDialog();
        }

        public override void Close()
        {
            // Whether the window actually closes depends on Result; see CloseUpdateDialog.
            CloseUpdateDialog();
        }

        public override void BringToFront()
        {
            //Not implemented
        }

        public override void HideReleaseNotesBase()
        {
            //Not implemented
        }

        public override void HideRemindMeLaterButtonBase()
        {
            //Not implemented
        }

        public override void HideSkipButtonBase()
        {
            //Not implemented
        }

        public override bool DisplayErrorMessage(string errorMessage)
        {
            // Always reports the message as shown after putting it in the description.
            Description = errorMessage;
            return true;
        }

        public override void FinishedDownloadingFile(bool isDownloadedFileValid)
        {
            // Progress is forced to 100 whatever isDownloadedFileValid says. Done hides the
            // spinner and shows Install while Cancel stays visible.
            DownloadProgress = 100;
            CurrentUpdateState = FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.Done;
        }

        public override void OnDownloadProgressChanged(object sender, ItemDownloadProgressEventArgs args)
        {
            // Because the setter skips unchanged values, repeated reports of the same percentage
            // raise no binding update.
            DownloadProgress = args.ProgressPercentage;
        }

        public override void SetDownloadAndInstallButtonEnabled(bool shouldBeEnabled)
        {
            //Not implemented
        }

        #endregion Base Methods Overrides

        #region Events

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises the event
        /// for itself without a string literal.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// The first branch opens the main dialog only once, only while checking or offering an
        /// update, and only before the user has answered. It opens with the check panel unless
        /// SetLatestUpdate has already switched to the update panel. For example, a second Show
        /// while Checking finds _visible set and does nothing. The window properties are set on
        /// the dispatcher, since Show may come from another thread.
        /// </summary>
        private void ShowUpdateDialog()
        {
            if (!_visible && CollectionHelper.In(CurrentUpdateState, new[] { FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.Checking, FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.UpdateAvailable }) && Result == UpdateAvailableResult.None)
            {
                bool updateShown = UpdatesAvailableVisibility == Visibility.Visible;
                CheckUpdatesVisibility = updateShown ? Visibility.Collapsed : Visibility.Visible;
                UpdatesAvailableVisibility = updateShown ? Visibility.Visible : Visibility.Collapsed;
                _visible = true;
                _dispatcher.Invoke(() => { _updateDialog.Topmost = true; _updateDialog.Show(); });
            }
            else if(CurrentUpdateState == FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.UpToDate)
            {
                // The up-to-date window gets this object as its DataContext before it is shown, so
                // its bindings and OK button work.
                _visible = true;
                _dispatcher.Invoke(() => { _upToDateDialog.DataContext = this; _upToDateDialog.Topmost = true; _upToDateDialog.Show(); });
            }
        }

        private void CloseUpdateDialog()
        {
            // A RemindMeLater or SkipUpdate result closes the window. InstallUpdate leaves it open
            // so it can show download progress next.
            if (_visible && CollectionHelper.In(Result, new[] { UpdateAvailableResult.RemindMeLater, UpdateAvailableResult.SkipUpdate }))
            {
                _visible = false;
                _dispatcher.Invoke(() => { _updateDialog.Close(); });
            }
        }

        private void SetLatestUpdate(List<AppCastItem> updates)
        {
            // An empty list changes nothing, and the dialog keeps whichever panel it already
            // shows.
            if (updates.Count > 0)
            {
                CheckUpdatesVisibility = Visibility.Collapsed;
                UpdatesAvailableVisibility = Visibility.Visible;
                // The first item is taken as the update to offer, and CurrentItem keeps it for the
                // rest of the flow.
                CurrentItem = updates.First();

                // The Version constructor throws if the appcast version string cannot be parsed.
                var availableVersion = new Version(CurrentItem.Version);
                Description = string.Format(Localized.UpdateDescription, _applicationName, FormatVersion(availableVersion, _applicationVersion), FormatVersion(_applicationVersion, availableVersion));
                _updateDialog.LoadReleaseNotes(CurrentItem.ReleaseNotesLink);
            }
        }

        public void InvokeUserResponse(UpdateAvailableResult result)
        {
            // Result must be set before Close, because CloseUpdateDialog decides whether to close
            // by looking at it.
            Result = result;
            OnUserResponded(result);
            Close();
        }

        public void CancelUpdate()
        {
            // Cancelling is recorded as RemindMeLater, and false is passed on as the download
            // outcome.
            Result = UpdateAvailableResult.RemindMeLater;
            OnDownloadProcessCompleted(false);
            // The window is closed here only in the finished states, which is how the OK button of
            // the check panel closes the dialog; in other states it stays open.
            if (CurrentUpdateState == FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.UpToDate||
                CurrentUpdateState == FenleNex.Win.SharedDependencies.UpdateController.Types.UpdateState.Error)
                _dispatcher.Invoke(() => { _updateDialog.Close(); });
        }

        public void InstallUpdate()
        {
            // Passes true as the download outcome; this method changes no properties itself.
            OnDownloadProcessCompleted(true);
        }


        public void CloseUpToDateDialog()
        {
            // Called by the OK button of UpToDateDialog and runs the Close on the dispatcher.
            _dispatcher.Invoke(() => { _upToDateDialog.Close(); });
        }
        #endregion Methods
    }
}
