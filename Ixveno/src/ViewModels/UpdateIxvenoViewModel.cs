/*
 * Backs a prompt asking the user to update the application; its description names the application,
 * and its single command opens the update dialog through WpfDialogs.
 */
using log4net;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using Ixveno.Dialogs;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;

namespace Ixveno.ViewModels
{
    public class UpdateIxvenoViewModel : ViewModelBase
    {
        public ICommand CheckForUpdateClick { get; set; }

        public string Description
        {
            get
            {
                return string.Format(Localization.Localized.UpdateAppDescription, SharedSettings.ApplicationName);
            }
        }

        public UpdateIxvenoViewModel()
        {
            CheckForUpdateClick = new RelayCommand(CheckForUpdate);
        }

        private void CheckForUpdate()
        {
            WpfDialogs.ShowUpdateDialog();
        }
    }
}
