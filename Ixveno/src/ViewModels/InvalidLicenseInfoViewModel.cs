/*
 * Offers one restart command. It sends the restart argument to the running instance through
 * command automation instead of restarting in place.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommandAutomation;

namespace Ixveno.ViewModels
{
    public class InvalidLicenseInfoViewModel : ViewModelBase
    {
        public ICommand RestartClick { get; set; }

        public InvalidLicenseInfoViewModel()
        {
            RestartClick = new RelayCommand(Restart);
        }
        
        private void Restart()
        {
            CommandAutomationProvider.SendArgumentsToRunningInstance("ixveno://restart");
        }
    }
}
