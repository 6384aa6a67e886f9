using AvidManager;
using CommandAutomation;
using Ixveno.Commands;
using Ixveno.Controls;
using Ixveno.Helpers;
using Ixveno.Pages;
using Ixveno.Startup.LisenseStateProcessor;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.Utilities.Notification;
using FenleNex.Win.SharedDependencies.Utilities.UserInterface;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Workspaces;

namespace Ixveno
{
    /// <summary>
    /// The TrayMenuWithUI mode: a tray icon whose click shows the main window next to the tray, the
    /// pages of LicenseStateProcessorUI in that window, and closing it to the tray.
    /// </summary>
    public class StartupUI(BitmapImage appLogo, ILicenseStateProcessor licenseStateProcessor) : StartupBase(appLogo, licenseStateProcessor)
    {
        private MainWindow m_MainWindow;
        private void Instance_WorkspaceParentDriveUnmounted(object sender, WorkspaceEventArgs e)
        {
            var workspace = e.Workspace;
            var label = Path.GetFileNameWithoutExtension(workspace.Path);
            Application.Current?.Dispatcher.BeginInvoke(() =>
            {
                if (m_MainWindow != null && !m_MainWindow.IsActive)
                {
                    NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", string.Format(Localization.Localized.WorkspaceNotificationParentDriveUnmountedTitle, label), Localization.Localized.WorkspaceNotificationParentDriveUnmountedDescription);
                }
            });
        }

        protected override void LicenseController_LicenseChangedEvent(object? sender, EventArgs e)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                _avidStatus = AvidCheck.AvidVersionCheck();
                ProcessOnLicenseChangeAsync();
            }, DispatcherPriority.Normal);
        }
        private void MainWindow_ClosingToTray(object sender, Int32 timeout = 0)
        {
            CloseToTray(timeout);
        }

        private void ActivateWindow()
        {
            ShowStartupWindowOrPopupOnTrayIconLocation();
        }

        protected override void ConfigureMainWindow()
        {
            m_MainWindow = new MainWindow();
            m_MainWindow.ClosingToTray += MainWindow_ClosingToTray;
            OpenMainWindow = new TrayCommand(ExecuteOpenMainWindow, CanExecuteOpenMainWindow);
            _trayIcon!.LeftClickCommand = OpenMainWindow;
            CommandAutomationProvider.Instance.Owner = m_MainWindow;
            CommandAutomationProvider.Instance.ActivateWindowDelegate = ActivateWindow;
            WorkspaceManager.Instance.WorkspaceParentDriveUnmounted += Instance_WorkspaceParentDriveUnmounted;

            NavigationProvider.Instance.Navigate(ApplicationPage.LicenseProcessing);

            if (SettingProvider.Instance.GetSetting("StartupWindowPopupEnabled").GetValue<bool>() == true)
            {
                ShowStartupWindowOrPopupOnTrayIconLocation();
            }
        }

        protected override void OnStartupChecked()
        {
            ((ViewModels.MainWindowViewModel)m_MainWindow.DataContext).InitializeRibbon();
        }

        protected override bool LicenseController_ShowLicenseError(object @object, string productKey)
        {
            // The licence-changed event that follows shows the error's page.
            return true;
        }

        protected override Task<bool> ActivateLicenseAsync(string key)
        {
            return LicenseStateProcessorHelper.ActivateLicenseAsync(key);
        }

        protected override Task<bool> DeactivateLicenseAsync()
        {
            return LicenseStateProcessorHelper.DeactivateLicenseAsync();
        }

        protected override void ProcessOnTrialActivate()
        {
            if (LicenseController.Instance.LicenseInformation.LicenseState.In(LicenseState.Activated, LicenseState.ActivatedFloating, LicenseState.TrialActive))
            {
                NavigationProvider.Instance.ClosePopup();
                ProcessOnLicenseChangeAsync();
            }
            else if (LicenseController.Instance.LicenseInformation.LicenseState == LicenseState.TrialExpired)
            {
                NavigationProvider.Instance.Navigate(ApplicationPage.Unlicensed);
                NavigationProvider.Instance.NavigatePopup(ApplicationPage.TrialExpired);
            }
            else if (LicenseController.Instance.LicenseInformation.Error != LicenseError.None)
            {
                NavigationProvider.Instance.Navigate(ApplicationPage.LicenseError);
            }
        }
        private void ShowStartupWindowOrPopupOnTrayIconLocation()
        {
            var position = TrayInfo.GetPointToPlaceNearTrayLocation(m_MainWindow.Width, m_MainWindow.Height, 10);
            m_MainWindow.Left = position.X;
            m_MainWindow.Top = position.Y;
            m_MainWindow.Topmost = true;
            m_MainWindow.Show();
            m_MainWindow.Activate();  
            // Topmost only brings the window to the front; it does not stay above other windows.
            m_MainWindow.Topmost = false;
        }

        private void ShowStartupWindowOrPopupOnTrayIconLocation(object obj)
        {
            ShowStartupWindowOrPopupOnTrayIconLocation();
        }
        private async void CloseToTray(Int32 timeout = 0)
        {
            await Task.Delay(timeout).ContinueWith((t) =>
            {
                Application.Current?.Dispatcher.BeginInvoke(() =>
                {
                    if(!SettingProvider.Instance.GetSetting("AlertOptOut").GetValue<bool>("CloseNotification"))
                    {
                        _trayIcon!.ShowCustomBalloon(new RLW_NotificationClose(), PopupAnimation.Slide, 5000);
                    }
                    m_MainWindow.Hide();
                });
            });
        }

        public ICommand OpenMainWindow { get; set; }

        public bool CanExecuteOpenMainWindow(object parameter)
        {
            return true;
        }

        public void ExecuteOpenMainWindow(object parameter)
        {
            ShowStartupWindowOrPopupOnTrayIconLocation();
        }
    }
}
