/*
 * Backs the import wizard's scanning step. It keeps the WorkspaceImport from the scanning-started
 * message and lets the cancel command stop that scan through CancelScan. Before the message
 * arrives, or if it carries no import, cancelling does nothing.
 */
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using Ixveno.WorkspaceImportWizard;
using FenleNex.Win.SharedDependencies.Utilities.Messenger;
using System.Windows;
using System.Windows.Input;

namespace Ixveno.ViewModels
{
    public class WorkspaceImportScanningViewModel : ViewModelBase
    {
        private WorkspaceImport _workspaceImport;

        public ICommand CancelClick
        {
            get;
            set;
        }

        public WorkspaceImportScanningViewModel()
        {
            CancelClick = new RelayCommand(Cancel);

            Messenger.Subscribe<WorkspaceImportScanningStartedMessage>(this, SetWorkspaceImport);
        }

        private void Cancel()
        {
            _workspaceImport?.CancelScan();
        }

        private void SetWorkspaceImport(object obj)
        {
            if (obj is WorkspaceImportScanningStartedMessage message && message.WorkspaceImport is not null)
            {
                _workspaceImport = message.WorkspaceImport;
            }
        }
    }
}
