using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using Ixveno.Pages;
using FenleNex.Win.SharedDependencies.Utilities.Http;

namespace Ixveno.ViewModels
{
    /// <summary>
    /// The key-entry page: activates the key the button submits, opens the trial request and links
    /// to buying a licence.
    /// </summary>
    public class UnlicensedViewModel : ViewModelBase
    {
        public ICommand ActivateLicenseClick { get; set; }

        public ICommand RequestTrialClick { get; set; }

        public string BuyLicenseUrl => VanityRedirectHelper.Instance.BuyLicenseUrl("activation-buy-btn");

        public UnlicensedViewModel()
        {
            ActivateLicenseClick = new RelayCommand<string>(ActivateLicense);
            RequestTrialClick = new RelayCommand(RequestTrial);
        }

        private async void ActivateLicense(string? key)
        {
            await LicenseStateProcessorHelper.ActivateLicenseAsync(key?.Trim() ?? string.Empty);
        }

        private void RequestTrial()
        {
            NavigationProvider.Instance.NavigatePopup(ApplicationPage.TrialRequest);
        }
    }
}
