/*
 * Backs an error screen with a description formatted with the product name, and a quit command
 * that shuts the application down through its dispatcher.
 */
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Localization;

namespace Ixveno.ViewModels
{
    public class MissingMediaComposerViewModel : ViewModelBase
    {
        public ICommand MissingMediaComposerQuitClick { get; set; }

        public string Description => string.Format(Localized.MissingMediaComposerDescription, "Ixveno");

        public MissingMediaComposerViewModel()
        {
            MissingMediaComposerQuitClick = new RelayCommand(MissingMediaComposerQuit);
        }

        private void MissingMediaComposerQuit()
        {
            // When there is no current Application, nothing runs.
            Application.Current?.Dispatcher.Invoke(Application.Current.Shutdown);
        }
    }
}
