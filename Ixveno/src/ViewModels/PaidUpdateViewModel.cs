/*
 * Backs a popup telling the user that the latest release needs a newer license, built from the
 * license controller's allowed-version data. Its text properties read that data on every get and
 * raise no change notification. One command closes the popup, one opens the license extension page
 * for the current product key, and one opens the rollback version's download link.
 */
using FenleNex.Win.SharedDependencies.Utilities.Browser;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using FenleNex.Win.SharedDependencies.Utilities.Http;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using LicenseInfo = FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController;

namespace Ixveno.ViewModels
{
    public class PaidUpdateViewModel : ViewModelBase
    {
        public ICommand ClosePopupClick
        {
            get;
            set;
        }

        public ICommand ExtendLicenseClick
        { get; set; }

        public ICommand DownloadRollbackVersionClick { get; set; }

        public string Description
        {
            get
            {
                // Fills the localized template with the application name and the formatted latest
                // allowed version.
                return string.Format(Localization.Localized.PaidUpdateDescription, SharedSettings.ApplicationName, LicenseInfo.Instance.AllowedVersion.LatestVersion.Version.FormatVersion());
            }
        }

        public string DownloadRollbackVersionButtonContent { 
            get
            {
               return string.Format(Localization.Localized.PaidUpdateDownloadRollbackVersionButton, LicenseInfo.Instance.AllowedVersion.RollbackVersion.Version.FormatVersion());
            }
        }

        public bool ShowDownloadRollbackVersionButton
        {
            get
            {
                // True only when the rollback version is strictly higher than the running
                // application's version; an equal or lower rollback version hides the button.
                return LicenseInfo.Instance.AllowedVersion.RollbackVersion.Version > Settings.SettingProvider.Instance.ApplicationVersion;
            }
        }

        public PaidUpdateViewModel()
        {
            ClosePopupClick = new RelayCommand(ClosePopup);
            ExtendLicenseClick = new RelayCommand(ExtendLicense);
            DownloadRollbackVersionClick = new RelayCommand(DownloadRollbackVersion);
        }

        private void ClosePopup()
        {
            NavigationProvider.Instance.ClosePopup();
        }

        private void ExtendLicense()
        {
            // The fixed second argument tags this dialog's extend button and is passed with the
            // product key to build the extension URL.
            BrowserHelper.OpenInDefaultBrowser(VanityRedirectHelper.Instance.ExtendUrl(LicenseInfo.Instance.LicenseInformation.ProductKey, "dialog-paid-update-extend-btn"));
        }

        private void DownloadRollbackVersion()
        {
            // Opens the download URL stored with the rollback version as it stands; nothing here
            // checks or rewrites it.
            FileFolderHelper.ShowUrlInWindowsDefaultBrowser(LicenseInfo.Instance.AllowedVersion.RollbackVersion.DownloadUrl);
        }
    }
}
