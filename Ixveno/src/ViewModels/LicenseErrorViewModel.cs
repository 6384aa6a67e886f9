using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using Ixveno.Pages;

namespace Ixveno.ViewModels
{
    /// <summary>
    /// The last licence error's title and text; trying again takes the start's licence step anew
    /// (a lease for a floating licence, else a check), whose processing shows the page for the outcome.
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
            if (await LicenseStateProcessorHelper.RetryLicenseAsync() is ApplicationPage page)
            {
                NavigationProvider.Instance.Navigate(page);
            }
        }

        private void Quit()
        {
            Application.Current?.Dispatcher.Invoke(Application.Current.Shutdown);
        }
    }
}
