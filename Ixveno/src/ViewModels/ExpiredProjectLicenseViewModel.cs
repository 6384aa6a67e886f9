/*
 * Handles an expired licence. Both commands try to deactivate through the licence controller. On
 * success, the stored licence type is removed, workspaces are disabled for Pro licences, locking
 * and drive monitoring stop, and the items are cleared. Going to settings moves to the Unlicensed
 * page only after a successful deactivation. Quitting shuts down in every case.
 */
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using DriveLocking;
using DriveMonitoring;
using Localization;
using Ixveno.Helpers;
using Ixveno.Pages;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using Workspaces;

namespace Ixveno.ViewModels
{
    public class ExpiredProjectLicenseViewModel : ViewModelBase
    {
        public ICommand GoToSettingsClick { get; set; }
        public ICommand QuitClick { get; set; }

        public bool RemoteActivation => SettingProvider.Instance.RemoteActivation;

        public string Description => SettingProvider.Instance.RemoteActivation ? Localized.ExpiredProjectLicenseRemoteActivationDescription : Localized.ExpiredProjectLicenseLocalActivationDescription;

        public ExpiredProjectLicenseViewModel()
        {
            GoToSettingsClick = new RelayCommand(GoToSettings);
            QuitClick = new RelayCommand(Quit);
        }

        private async void GoToSettings()
        {
            if(await Deactivate())
            {
                NavigationProvider.Instance.Navigate(ApplicationPage.Unlicensed);
            }
        }

        private async void Quit()
        {
            // In BasicAutomatic activation mode the app shuts down without trying to deactivate.
            if (CollectionHelper.In(LicenseController.Instance.LicenseActivationMode, LicenseActivationMode.BasicAutomatic))
            {
                Application.Current?.Dispatcher.Invoke(Application.Current.Shutdown);
                return;
            }

            // Quits also when the licence server refuses the deactivation.
            await Deactivate();
            Application.Current?.Dispatcher.Invoke(Application.Current.Shutdown);
        }

        private async Task<bool> Deactivate()
        {
            // Pro is read before the deactivation call, so the workspace step uses the licence as
            // it was before deactivation.
            bool pro = LicenseController.Instance.LicenseInformation.Pro;

            // On a false result, settings, workspaces, locking and monitoring are left as they
            // were and false is returned.
            bool isSuccess = await LicenseController.Instance.DeactivateLicense(true, true);
            if(isSuccess)
            {
                // Reset the license type
                SettingProvider.Instance.GetSetting("License").DeleteValue("Type");

                if(pro)
                {
                    WorkspaceManager.Instance.DisableAll();
                }

                // Afterwards no locking or drive monitoring runs and the item list is empty.
                LockingManager.Instance.StopLocking();
                DriveMonitor.Instance.Stop();
                DriveLocking.ItemsProvider.Instance.Clear();

                return true;
            }

            return false;

        }
    }
}
