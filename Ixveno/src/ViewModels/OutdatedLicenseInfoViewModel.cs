/*
 * Exposes one bindable command that hands a restart URI string to the command-automation provider
 * instead of restarting directly.
 */
using System.Windows.Input;
using CommandAutomation;
using CommunityToolkit.Mvvm.Input;

namespace Ixveno.ViewModels
{
    public class OutdatedLicenseInfoViewModel : ViewModelBase
    {
        public ICommand RestartClick { get; set; }
        public OutdatedLicenseInfoViewModel()
        {
            // With no can-execute predicate, the command is always enabled.
            RestartClick = new RelayCommand(Restart);
        }
        private void Restart()
        {
            CommandAutomationProvider.SendArgumentsToRunningInstance("ixveno://restart");
        }
    }
}
