/*
 * Backs the licence deactivation popup with three commands. One deactivates through
 * LicenseStateProcessorHelper, one goes back to the Licensed popup page, and one closes the popup.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Localization;

namespace Ixveno.ViewModels
{
    public class DeactivateLicenseViewModel : ViewModelBase
    {
        public ICommand DeactivateLicenseClick
        {
            get;
            set;
        }

        public ICommand CancelDeactivateClick
        {
            get;
            set;
        }

        public ICommand ClosePopupClick
        {
            get;
            set;
        }

        public DeactivateLicenseViewModel()
        {
            DeactivateLicenseClick = new RelayCommand(DeactivateLicense);
            CancelDeactivateClick = new RelayCommand(CancelDeactivate);
            ClosePopupClick = new RelayCommand(ClosePopup);
        }

        public string Description => string.Format(Localized.DeactivateLicenseDescription, "Ixveno");

        private async void DeactivateLicense()
        {
            // Because the method is async void, the command returns before deactivation ends.
            // Nothing here waits for the result or checks it.
            await LicenseStateProcessorHelper.DeactivateLicenseAsync();
        }
        
        private void ClosePopup()
        {
            Helpers.NavigationProvider.Instance.ClosePopup();
        }

        private void CancelDeactivate()
        {
            // Cancel stays in the popup and goes back to the Licensed page instead of closing.
            Helpers.NavigationProvider.Instance.NavigatePopup(Pages.ApplicationPage.Licensed);
        }
    }
}
