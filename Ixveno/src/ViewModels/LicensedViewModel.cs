/*
 * Backs the popup that shows the active licence. E-mail, type, update date and expiry date are
 * read live from the licence controller. Commands open the deactivation page, close the popup, or
 * open the add-activations and extend-licence pages in the browser, each with this popup's own
 * source tag.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using Ixveno.Pages;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.Utilities.Browser;
using FenleNex.Win.SharedDependencies.Utilities.Http;

namespace Ixveno.ViewModels
{
    public class LicensedViewModel : ViewModelBase
    {
        public ICommand GoToDeactivateClick
        {
            get;
            set;
        }

        public ICommand ClosePopupClick
        {
            get;
            set;
        }

        public ICommand AddActivationsClick
        {
            get;
            set;
        }

        public ICommand ExtendLicenseClick
        {
            get;
            set;
        }

        public string Email => LicenseController.Instance.LicenseInformation.Email;
        public string LicenseType => LicenseController.Instance.LicenseInformation.LicenseTypeDescription;
        /// <summary>
        /// A missing licence object or missing date gives an empty string. A present date is shown
        /// as a two-digit day, the full month name in the current culture, and a four-digit year.
        /// </summary>
        public string UpdatesUntil => (LicenseController.Instance.LicenseInformation?.UpdatesUntil)?.ToString("dd MMMM yyyy") ?? string.Empty;
        public string ExpirationDate => (LicenseController.Instance.LicenseInformation?.ExpirationDate)?.ToString("dd MMMM yyyy")  ?? string.Empty;
        /// <summary>
        /// Both Exists flags come from the formatted strings, so each is false exactly when its
        /// date is missing.
        /// </summary>
        public bool UpdatesUntilExists => !string.IsNullOrEmpty(UpdatesUntil);
        public bool ExpirationDateExists => !string.IsNullOrEmpty(ExpirationDate);

        public LicensedViewModel()
        {
            GoToDeactivateClick = new RelayCommand(GoToDeactivate);
            ClosePopupClick = new RelayCommand(ClosePopup);
            AddActivationsClick = new RelayCommand(AddActivations);
            ExtendLicenseClick = new RelayCommand(ExtendLicense);
        }

        private void GoToDeactivate()
        {
            // Stays inside the popup and swaps to the LicenseDeactivate page, whose cancel command
            // leads back to the Licensed page.
            NavigationProvider.Instance.NavigatePopup(ApplicationPage.LicenseDeactivate);
        }

        private void ClosePopup()
        {
            NavigationProvider.Instance.ClosePopup();
        }

        private void AddActivations()
        {
            // Sends the product key with a settings-specific source tag;
            // NoActivationsLeftViewModel uses a different tag for the same URL.
            BrowserHelper.OpenInDefaultBrowser(VanityRedirectHelper.Instance.AddActivationsUrl(LicenseController.Instance.LicenseInformation.ProductKey, "settings-add-activations-btn"));
        }

        private void ExtendLicense()
        {
            BrowserHelper.OpenInDefaultBrowser(VanityRedirectHelper.Instance.ExtendUrl(LicenseController.Instance.LicenseInformation.ProductKey, "settings-extend-license-btn"));
        }
    }
}
