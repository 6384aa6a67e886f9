/*
 * Backs the screen shown when the running version is not allowed by the licence. Its title,
 * description and button text are filled with the running version and the controller's rollback
 * version. It offers three actions: open the licence-extension page, open the rollback download
 * URL, or open the deactivation popup.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Localization;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.Utilities.Browser;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using FenleNex.Win.SharedDependencies.Utilities.Http;

namespace Ixveno.ViewModels
{
    public class IncompatibleVersionViewModel : ViewModelBase
    {
        public ICommand ExtendLicenseClick { get; set; }
        public ICommand DownloadRollbackVersionClick { get; set; }
        public ICommand DeactivateLicenseClick { get; set; }
        
        public bool RemoteActivation => SettingProvider.Instance.RemoteActivation;

        public string Title => string.Format(Localized.IncompatibleVersionTitle, SettingProvider.Instance.ApplicationVersion.FormatVersion(false));

        /// <summary>
        /// The arguments fill the resource's placeholders in order: product name, running version,
        /// rollback version.
        /// </summary>
        public string Description => string.Format(Localized.IncompatibleVersionDescription, "Ixveno", SettingProvider.Instance.ApplicationVersion.FormatVersion(false), LicenseController.Instance.AllowedVersion.RollbackVersion.Version.FormatVersion(false));

        public string DownloadRollbackVersionButtonContent => string.Format(Localized.IncompatibleVersionDownloadRollbackVersionButton, LicenseController.Instance.AllowedVersion.RollbackVersion.Version.FormatVersion(false));

        public IncompatibleVersionViewModel()
        {
            ExtendLicenseClick = new RelayCommand(ExtendLicense);
            DownloadRollbackVersionClick = new RelayCommand(DownloadRollbackVersion);
            DeactivateLicenseClick = new RelayCommand(DeactivateLicense);
        }

        private void ExtendLicense()
        {
            // The fixed tag goes with the product key into the extension URL. LicensedViewModel
            // passes its own tag for the same URL.
            BrowserHelper.OpenInDefaultBrowser(VanityRedirectHelper.Instance.ExtendUrl(LicenseController.Instance.LicenseInformation.ProductKey, "dialog-incompatible-version-extend-license-btn"));
        }

        private void DownloadRollbackVersion()
        {
            // The URL comes straight from the controller's rollback data, not through the redirect
            // helper.
            FileFolderHelper.ShowUrlInWindowsDefaultBrowser(LicenseController.Instance.AllowedVersion.RollbackVersion.DownloadUrl);
        }
        
        private void DeactivateLicense()
        {
            // Deactivation does not happen here; this only opens the LicenseDeactivate popup page.
            Helpers.NavigationProvider.Instance.NavigatePopup(Pages.ApplicationPage.LicenseDeactivate);
        }
    }
}
