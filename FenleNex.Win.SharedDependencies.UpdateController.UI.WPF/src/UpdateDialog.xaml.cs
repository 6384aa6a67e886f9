/*
 * Hosts the update window: an embedded browser control shows the release notes, and the buttons
 * pass the user's choice to the WPFUpdateUI that is set as DataContext. LoadReleaseNotes first
 * stores the encoded URL. It then, on the application dispatcher, sets up the browser with a
 * per-application cache folder under roaming AppData, moving an older cache there first, and
 * navigates to the URL. Any later navigation to a different URL opens in the system browser
 * instead. A size handler keeps the window centred while SizeToContent grows or shrinks it.
 */
using log4net;
using log4net.Config;
using Microsoft.Web.WebView2.Core;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using FenleNex.Win.SharedDependencies.UIComponents;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TextBlock = System.Windows.Controls.TextBlock;

namespace FenleNex.Win.SharedDependencies.UpdateController.UI.WPF
{
    /// <summary>
    /// Interaction logic for UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog : Window
    {
        #region Constructor

        /// <summary>
        /// The release notes browser keeps its data in windowsWebView2UserDataFolder, or, when that
        /// is null, in the application's cache folder under AppData.
        /// </summary>
        public UpdateDialog(string applicationName, string windowsWebView2UserDataFolder = null)
        {
            _userDataFolder = windowsWebView2UserDataFolder;
            // Used to build the cache path, so each application gets its own browser data folder
            // under AppData.
            _appName = applicationName;
            // Hooked up before InitializeComponent, so every size change the content causes is
            // re-centred by Window_SizeChanged.
            SizeChanged += Window_SizeChanged;
            InitializeComponent();
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// The dialog must have been created and its DataContext set beforehand; SetLatestUpdate
        /// calls this once it has picked the newest appcast item.
        /// </summary>
        public async void LoadReleaseNotes(string url)
        {
            // workaround for utf-8 chars that are breaking the Navigate function
            url = url.Replace("β", "%CE%B2");
            // These are plain string replacements of the two Greek letters with their
            // percent-encoded UTF-8 bytes; other non-ASCII characters pass through unchanged.
            url = url.Replace("α", "%CE%B1");

            // The encoded form is stored because NavigationStarting compares against it exactly;
            // storing the raw URL would send the first navigation to the external browser.
            _releaseNotesUrl = url;

            // Browser setup and navigation run through the application dispatcher, because
            // WebView2 objects may only be used on the UI thread.
            await Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                await InitBrowserAsync();
                // Navigate can only be called after InitBrowserAsync, since CoreWebView2 does not
                // exist before the browser is initialised.
                Browser.WebView2.CoreWebView2.Navigate(url);
            });
        }

        #endregion Public methods

        #region Private methods

        private async Task InitBrowserAsync()
        {
            // The result is AppData\<app name>\Cache\ReleaseNotes, for example
            // AppData\Editor\Cache\ReleaseNotes.
            string userDataFolder = _userDataFolder ?? Path.Combine(_appDataPath, _appName, _cacheFolder);
            // Migration must happen before InitAsync: once the browser starts, it creates its own
            // EBWebView folder in userDataFolder, and the old cache would then always be deleted
            // instead of moved.
            MigrateLegacyCacheFolderLocation(userDataFolder);

            await Browser.InitAsync(userDataFolder);

            // The handler is attached after initialisation because CoreWebView2 exists only then.
            Browser.WebView2.CoreWebView2.NavigationStarting += ReleaseNotesBrowser_NavigationStarting;
        }

        /// <summary>
        /// Moves an EBWebView folder from the application root into the new cache folder. If the
        /// new location already has one, the old folder is deleted recursively. If there is no old
        /// folder, nothing happens.
        /// </summary>
        private void MigrateLegacyCacheFolderLocation(string userDataFolder)
        {
            var oldEBWebViewFolder = Path.Combine(_appDataPath, _appName, "EBWebView");
            var newEBWebViewFolder = Path.Combine(userDataFolder, "EBWebView");
            if (!Directory.Exists(oldEBWebViewFolder))
                return;

            if (!Directory.Exists(newEBWebViewFolder))
            {
                // Directory.Move needs the parent of the destination to exist, so the cache folder
                // is created first.
                if (!Directory.Exists(userDataFolder))
                    Directory.CreateDirectory(userDataFolder);
                Directory.Move(oldEBWebViewFolder, newEBWebViewFolder);
            }
            else
            {
                Directory.Delete(oldEBWebViewFolder, true);
            }
        }

        /// <summary>
        /// The comparison is an exact string match, so a redirect or any link the page follows goes
        /// to the default browser and is cancelled inside the dialog.
        /// </summary>
        private void ReleaseNotesBrowser_NavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // Check if Url is diff than Url originally set and force click into new browser window / tab
            if (e.Uri.ToString() != _releaseNotesUrl)
            {
                // Open a new browser window to the URL
                FileFolderHelper.ShowUrlInWindowsDefaultBrowser(e.Uri.ToString());
                // Cancel the event before the URL loads
                e.Cancel = true;
            }
        }

        /// <summary>
        /// DataContext is the WPFUpdateUI set in its constructor; the null-conditional call makes
        /// the click do nothing if it is anything else.
        /// </summary>
        private void ButtonRemindMeLater_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as WPFUpdateUI)?.InvokeUserResponse(UpdateAvailableResult.RemindMeLater);
        }

        /// <summary>
        /// With InstallUpdate as the result, the dialog stays open, because CloseUpdateDialog
        /// closes only for RemindMeLater or SkipUpdate.
        /// </summary>
        private void ButtonDownloadUpdate_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as WPFUpdateUI)?.InvokeUserResponse(UpdateAvailableResult.InstallUpdate);
        }

        /// <summary>
        /// Also wired to the OK button of the check panel, so that button reaches CancelUpdate,
        /// which closes the dialog in the UpToDate and Error states.
        /// </summary>
        private void ButtonCancelUpdate_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as WPFUpdateUI)?.CancelUpdate();
        }

        /// <summary>
        /// Clickable only in the Done state, because the XAML style VisibleWhenDone shows the
        /// button only then.
        /// </summary>
        private void ButtonInstallUpdate_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as WPFUpdateUI)?.InstallUpdate();
        }

        /// <summary>
        /// Moves the window by half of each size change so that its centre stays in place. For
        /// example, if the width goes from 400 to 600, changeInWidth is 200 and Left drops by 100.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs args)
        {
            Window? window = sender as Window;
            if (window is null)
                return;

            double changeInWidth = args.NewSize.Width - args.PreviousSize.Width;
            double changeInHeight = args.NewSize.Height - args.PreviousSize.Height;
            window.Left -= (changeInWidth / 2);
            window.Top -= (changeInHeight / 2);
        }

        #endregion Private methods

        /// <summary>
        /// Holds the URL after the character replacements; NavigationStarting uses it as the only
        /// address allowed to load inside the dialog.
        /// </summary>
        private string _releaseNotesUrl;
        private string _appName;
        private string _userDataFolder;
        /// <summary>
        /// A relative path joined under the application's AppData folder.
        /// </summary>
        private const string _cacheFolder = @"Cache\ReleaseNotes";
        private readonly string _appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    }
}
