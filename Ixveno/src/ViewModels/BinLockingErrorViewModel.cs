/*
 * Backs an error screen with a description formatted with the product name, and a quit command
 * that shuts the WPF application down through its dispatcher.
 */
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Localization;

namespace Ixveno.ViewModels
{
    internal class BinLockingErrorViewModel
    {
        public ICommand BinLockingErrorQuitClick { get; set; }

        public string Description => string.Format(Localized.BinLockingErrorDescription, "Ixveno");

        public BinLockingErrorViewModel()
        {
            BinLockingErrorQuitClick = new RelayCommand(Quit);
        }

        private void Quit()
        {
            // When there is no current Application, nothing runs.
            Application.Current?.Dispatcher.Invoke(Application.Current.Shutdown);
        }
    }
}
