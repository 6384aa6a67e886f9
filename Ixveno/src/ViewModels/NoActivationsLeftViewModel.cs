/*
 * Backs the activation error shown when no activations are left. One command returns to the
 * Unlicensed page; the other opens the add-activations page in the browser for the current product
 * key.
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
    public class NoActivationsLeftViewModel : ViewModelBase
    {
        public ICommand ReturnToLicenseControlClick
        {
            get;
            set;
        }

        public ICommand AddActivationsClick
        {
            get;
            set;
        }

        public NoActivationsLeftViewModel()
        {
            ReturnToLicenseControlClick = new RelayCommand(ReturnToLicenseControl);
            AddActivationsClick = new RelayCommand(AddActivations);
        }

        private void ReturnToLicenseControl()
        {
            // Uses Navigate, not NavigatePopup, so the Unlicensed page replaces the current page.
            NavigationProvider.Instance.Navigate(ApplicationPage.Unlicensed);
        }

        private void AddActivations()
        {
            // Uses its own source tag, different from the settings button in LicensedViewModel,
            // with the same product key.
            BrowserHelper.OpenInDefaultBrowser(VanityRedirectHelper.Instance.AddActivationsUrl(LicenseController.Instance.LicenseInformation.ProductKey, "activation-error-no-activations-left-add-activations-btn"));
        }
    }
}
