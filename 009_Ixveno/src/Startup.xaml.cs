using AvidManager;
using CommandAutomation;
using CommunityToolkit.Mvvm.Input;
using DriveLocking;
using DriveMonitoring;
using Hardcodet.Wpf.TaskbarNotification;
using log4net;
using Ixveno.Controls;
using Ixveno.Helpers;
using Ixveno.Pages;
using Resources.Types;
using Sentry;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.UpdateController;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.Utilities.Notification;
using FenleNex.Win.SharedDependencies.Utilities.UserInterface;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Workspaces;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Ixveno
{
    /// <summary>
    /// Interaction logic for Startup.xaml
    /// </summary>
    public partial class Startup : Window
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private MainWindow m_MainWindow;
        // User registered Data
        public AvidStatus m_AvidStatus;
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

        private void LicenseController_LicenseOrTrialChangedEvent(object sender, EventArgs e)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                NavigateOnStartupOrTrialChange();
            }, DispatcherPriority.Normal);
        }
        private void M_MainControl_Closing(object sender, Int32 timeout = 0)
        {
            CloseTotray(timeout);
        }
        private Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)   // called for missing dependencies
        { 
            try
            {
                return Assembly.ReflectionOnlyLoad(args.Name);
            }
            catch(Exception)
            {
                SentrySdk.AddBreadcrumb("Unable to load " + args.Name);
                throw;
            }
        }

        private void ActivateWindow()
        {
            ShowStartupWindowOrPopupOnTrayIconLocation();
        }

        private void CrashApplication()
        {
            throw new Exception("Test Crash");
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationProvider.Instance.Navigate(ApplicationPage.LicenseProcessing);

            if (SettingProvider.Instance.GetSetting("StartupWindowPopupEnabled").GetValue<bool>() == true)
            {
                ShowStartupWindowOrPopupOnTrayIconLocation();
            }

            var versions = await UpdateController.Instance.GetVersions();
            SettingProvider.Instance.AvailableUpdatesCount = UpdateController.GetNewVersions(SettingProvider.Instance.ApplicationVersion, versions, SettingProvider.Instance.GetSetting("BetaUpdatesEnabled").GetValue<bool>()).Count;
         
            await LicenseController.Instance.CheckLicense();
            await ProcessLicenseTypeAsync();
        }
        #region temp
        private async Task ProcessLicenseTypeAsync()
        {
            var licenseType = SettingProvider.Instance.GetSetting("LicenseType").GetValue<LicenceTypeEnum>() == LicenceTypeEnum.Floating;
            // The first time we license it is in unlicensed (2) state. After that we should note the license type

            // This is the first time licensing
            if (licenseType && LicenseController.Instance.LicenseInformation.LicenseState.In(LicenseState.NotActivated))
            {
                m_Logger.Debug("Unlicensed and license type is floating");
                if (!await LicenseController.Instance.ActivateLicense())
                {
                    if (LicenseController.Instance.LicenseInformation.Error == LicenseError.SlotsInUse)
                    {
                        NavigationProvider.Instance.Navigate(ApplicationPage.NoActivationsLeft);
                    }
                    else
                    {
                        NavigationProvider.Instance.Navigate(ApplicationPage.LicenseError);
                    }
                }
            }
            // This is only relevant when application crashed and the next time it starts and we are in this state
            else if (licenseType && LicenseController.Instance.LicenseInformation.LicenseActive)
            {
                m_Logger.Debug("Licensed and license type is floating: the application has crashed or license type has changed");
                if (!LicenseController.Instance.LicenseInformation.FloatingLicense)
                {
                    SettingProvider.Instance.GetSetting("LicenseType").DeleteValue();
                }
                await NavigateOnStartupOrTrialChange();
            }
            else if (!licenseType && LicenseController.Instance.LicenseInformation.LicenseActive)
            {
                m_Logger.Debug("Licensed and license type is standard");
                await NavigateOnStartupOrTrialChange();
            }
            else
            {
                await NavigateOnStartupOrTrialChange();
            }
        }
        #endregion
        private async Task ActivateBinLockingAndNavigateAsync(bool addWorkspaces)
        {
            LockingManager.Instance.LockableVolumes.Clear();
            NavigationProvider.Instance.Navigate(ApplicationPage.BinLockingActivated);
            await DriveMonitor.Instance.ScanMountedDrives();
            await LockingManager.Instance.StartLocking();
            if (addWorkspaces) //Data migration from older versions
            {             
                await WorkspaceManager.Instance.AddAllAsync();
            }
            if (LockingManager.Instance.LockableVolumes.Count > 0)
            {
                NavigationProvider.Instance.Navigate(ApplicationPage.BinLockingActivated);
            }
            else
            {
                NavigationProvider.Instance.Navigate(ApplicationPage.BinLockingNoVolumes);
            }
        }
        private void StopBinLockingAndDisableWorkspaces(bool removeWorkspaces)
        {
            if (removeWorkspaces)
            {
                WorkspaceManager.Instance.DisableAll();
            }
            LockingManager.Instance.StopLocking();
            LockingManager.Instance.LockableVolumes.Clear();
        }      
        private void NavigateOnTrialActivate()
        {
            if (LicenseController.Instance.LicenseInformation.LicenseState.In(LicenseState.Activated, LicenseState.ActivatedFloating))
            {
                NavigationProvider.Instance.ClosePopup();
                NavigateOnStartupOrTrialChange();
            }
            else if (LicenseController.Instance.LicenseInformation.LicenseState == LicenseState.Unlicensed)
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
        }

        private void ShowStartupWindowOrPopupOnTrayIconLocation(object obj)
        {
            ShowStartupWindowOrPopupOnTrayIconLocation();
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            TrayIcon.Dispose();
        }
        private async void CloseTotray(Int32 timeout = 0)
        {
            await Task.Delay(timeout).ContinueWith((t) =>
            {
                Application.Current?.Dispatcher.BeginInvoke(() =>
                {
                    if(!SettingProvider.Instance.GetSetting("AlertOptOut").GetValue<bool>("CloseNotification"))
                    {
                        TrayIcon.ShowCustomBalloon(new RLW_NotificationClose(), PopupAnimation.Slide, 5000);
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
        private void TrayIcon_TrayPopupOpen(object sender, RoutedEventArgs e)
        {
            ShowStartupWindowOrPopupOnTrayIconLocation();
        }

    }
}
