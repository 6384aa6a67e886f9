/*
 * Backs the popup shown while a trial is running. It shows the trial email when one is on record
 * and the date the trial ends, offers a link to buy a license, and can send the user to the
 * license activation page. Email and end date are read from the license controller each time they
 * are bound and raise no change notification.
 */
using FenleNex.Win.SharedDependencies.Utilities.Browser;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using FenleNex.Win.SharedDependencies.Utilities.Http;
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using Ixveno.Pages;
using LicenseInfo = FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController;

namespace Ixveno.ViewModels
{
    public class TrialViewModel : ViewModelBase
    {
        public ICommand ClosePopupClick
        {
            get;
            set;
        }

        public ICommand BuyLicenseClick
        {
            get;
            set;
        }

        public ICommand ActivateLicenseClick
        {
            get;
            set;
        }

        public bool DisplayTrialEmail
        {
            get
            {
                return !string.IsNullOrEmpty(TrialEmail);
            }
        }

        public string Description
        {
            get
            {
                return string.Format(Localization.Localized.TrialLicenseDescription, SharedSettings.ApplicationName);
            }
        }

        public TrialViewModel()
        {
            ClosePopupClick = new RelayCommand(ClosePopup);
            BuyLicenseClick = new RelayCommand(BuyLicense);
            ActivateLicenseClick = new RelayCommand(ActivateLicense);
        }

        private void ClosePopup()
        {
            NavigationProvider.Instance.ClosePopup();
        }

        private void BuyLicense()
        {
            BrowserHelper.OpenInDefaultBrowser(VanityRedirectHelper.Instance.BuyLicenseUrl("trial-buy-btn"));
        }

        private void ActivateLicense()
        {
            // Navigates first and closes the popup second, leaving the unlicensed page in view
            // once the popup is gone.
            NavigationProvider.Instance.Navigate(ApplicationPage.Unlicensed);
            NavigationProvider.Instance.ClosePopup();
        }

        public string TrialEmail
        {
            get
            {
                return LicenseInfo.Instance.LicenseInformation.Email;
            }
        }

        public string TrialExpires
        {
            get
            {
                try
                {
                    // Counts the remaining trial days forward from today, so with 14 days left the
                    // result is the date two weeks from today. It is formatted as day, full month
                    // name and year in the current culture.
                    DateTime expireDate = DateTime.Today;
                    expireDate = expireDate.AddDays(LicenseInfo.Instance.LicenseInformation.TrialDaysLeft);
                    return expireDate.ToString("dd MMMM yyyy");
                }
                catch (Exception)
                {
                    // Any failure, such as a day count that pushes the date outside the DateTime
                    // range, falls back to today's date in the same format.
                    DateTime now = DateTime.Today;
                    return now.ToString("dd MMMM yyyy");
                }
            }
        }
    }
}
