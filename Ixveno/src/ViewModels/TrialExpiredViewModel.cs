/*
 * Backs the popup shown once the trial has ended. Its description names the application and a
 * fixed support address; one command closes the popup and the other opens the license purchase
 * page in the default browser.
 */
using FenleNex.Win.SharedDependencies.Utilities.Browser;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using FenleNex.Win.SharedDependencies.Utilities.Http;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;

namespace Ixveno.ViewModels
{
    public class TrialExpiredViewModel : ViewModelBase
    {
        public ICommand ClosePopupClick
        {
            get;
            set;
        }

        public ICommand BuyLicenseClick
        { get; set; }

        public string Description
        {
            get
            {
                return string.Format(Localization.Localized.TrialExpiredDescription, SharedSettings.ApplicationName, "support@vendor.example");
            }
        }

        public TrialExpiredViewModel()
        {
            ClosePopupClick = new RelayCommand(ClosePopup);
            BuyLicenseClick = new RelayCommand(BuyLicense);
        }

        private void ClosePopup()
        {
            NavigationProvider.Instance.ClosePopup();
        }

        private void BuyLicense()
        {
            // The fixed tag marks this dialog's buy button and differs from the tag used by the
            // running-trial popup.
            BrowserHelper.OpenInDefaultBrowser(VanityRedirectHelper.Instance.BuyLicenseUrl("dialog-trial-expired-buy-btn"));
        }
    }
}
