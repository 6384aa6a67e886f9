/*
 * Backs a popup that renames a workspace group. A RenameWorkspaceGroupMessage supplies the current
 * name and the user edits WorkspaceGroupName. Save then applies the new name, on a background
 * task, to every lockable workspace that carries the old one, and closes the popup.
 */
using CommunityToolkit.Mvvm.Input;
using DriveLocking;
using Ixveno.Helpers;
using FenleNex.Win.SharedDependencies.Utilities.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixveno.ViewModels
{
    public class RenameWorkspaceGroupViewModel : ViewModelBase
    {
        private string _workspaceGroupName = string.Empty;
        private string _currentGroupName;

        public string WorkspaceGroupName
        {
            get => _workspaceGroupName;
            set
            {
                _workspaceGroupName = value;
                OnPropertyChanged(nameof(WorkspaceGroupName));
                OnPropertyChanged(nameof(IsSaveEnabled));
            }
        }

        /// <summary>
        /// True only when the entry is not blank and differs from the current name. The comparison
        /// is ordinal and case-sensitive: with a current name of "Edit", typing "Edit" or "   "
        /// disables saving, while "edit" enables it.
        /// </summary>
        public bool IsSaveEnabled => !string.IsNullOrWhiteSpace(WorkspaceGroupName) && WorkspaceGroupName != _currentGroupName;

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        public RenameWorkspaceGroupViewModel()
        {
            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);

            Messenger.Subscribe<RenameWorkspaceGroupMessage>(this, OnRenameWorkspaceGroupMessage);
        }

        private void OnRenameWorkspaceGroupMessage(object obj)
        {
            if (obj is RenameWorkspaceGroupMessage message)
            {
                // Assigned before WorkspaceGroupName, so the IsSaveEnabled notification raised by
                // that setter already compares against the new current name and reports false.
                _currentGroupName = message.CurrentGroupName;
                WorkspaceGroupName = message.CurrentGroupName;
            }
        }

        private async void Save()
        {
            // Repeats the IsSaveEnabled test because the command is created without a can-execute
            // check, so it can run even when that property is false.
            if (string.IsNullOrWhiteSpace(WorkspaceGroupName) || WorkspaceGroupName == _currentGroupName)
            {
                return;
            }

            await RenameGroupAsync();
            NavigationProvider.Instance.ClosePopup();
        }

        /// <summary>
        /// Gives every workspace of the group the new name.
        /// </summary>
        public Task RenameGroupAsync()
        {
            // Both names are captured before Task.Run, so the background loop is unaffected by
            // edits or new messages while the update runs.
            var newName = WorkspaceGroupName;
            var oldName = _currentGroupName;
            return Task.Run(() =>
            {
                List<DriveLocking.Interfaces.ILockableWorkspace> workspacesWithGroup = ItemsProvider.Instance.GetItems()
                    .OfType<DriveLocking.Interfaces.ILockableWorkspace>()
                    .Where(lockableWorkspace => lockableWorkspace.Workspace.Group == oldName)
                    .ToList();

                // Setting the new groupname for all workspaces that have the groupname
                foreach (var workspace in workspacesWithGroup)
                {
                    ItemsProvider.Instance.SetWorkspaceGroup(workspace.Workspace, newName);
                }
            });
        }

        private void Cancel()
        {
            NavigationProvider.Instance.ClosePopup();
        }
    }
}
