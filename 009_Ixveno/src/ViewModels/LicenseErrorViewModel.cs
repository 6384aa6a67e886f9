using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using Ixveno.Pages;
using FenleNex.Win.SharedDependencies.LicenseController.License;

namespace Ixveno.ViewModels
{
    /// <summary>
    /// The last licence error's title and text; trying again checks the licence anew, whose
    /// processing shows the page for the outcome.
    /// </summary>
    public class LicenseErrorViewModel : ViewModelBase
    {
        public ICommand TryConnectingClick { get; set; }

        public ICommand QuitClick { get; set; }

        public string Title => LicenseStateProcessorHelper.GetError().title;

        public string Description => LicenseStateProcessorHelper.GetError().message;

        public LicenseErrorViewModel()
        {
            TryConnectingClick = new RelayCommand(TryConnecting);
            QuitClick = new RelayCommand(Quit);
        }

        private async void TryConnecting()
        {
            NavigationProvider.Instance.Navigate(ApplicationPage.LicenseProcessing);
            await LicenseController.Instance.CheckLicense();
        }

        private void Quit()
        {
            Application.Current?.Dispatcher.Invoke(Application.Current.Shutdown);
        }
    }
}
