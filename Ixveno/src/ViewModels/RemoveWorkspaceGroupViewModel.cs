/*
 * Backs a popup that ungroups workspaces. A RemoveWorkspaceGroupMessage supplies the group name,
 * and Remove clears that name from every lockable workspace that carries it, then closes the
 * popup. The name is held twice: once as the bindable GroupName for display, and once in a private
 * field that alone decides which workspaces are changed.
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
    public class RemoveWorkspaceGroupViewModel : ViewModelBase
    {
        private string _groupName = string.Empty;
        /// <summary>
        /// Set only by the incoming message; RemoveGroupAsync matches on this value, so edits to
        /// GroupName never change which group is removed.
        /// </summary>
        private string _currentGroupName;

        public string GroupName
        {
            get => _groupName;
            set
            {
                _groupName = value;
                OnPropertyChanged(nameof(GroupName));
            }
        }

        public ICommand RemoveCommand { get; }
        public ICommand CancelCommand { get; }

        public RemoveWorkspaceGroupViewModel()
        {
            RemoveCommand = new RelayCommand(Remove);
            CancelCommand = new RelayCommand(Cancel);

            Messenger.Subscribe<RemoveWorkspaceGroupMessage>(this, OnRemoveWorkspaceGroupMessage);
        }

        private void OnRemoveWorkspaceGroupMessage(object obj)
        {
            if (obj is RemoveWorkspaceGroupMessage message)
            {
                _currentGroupName = message.CurrentGroupName;
                GroupName = message.CurrentGroupName;
            }
        }

        private async void Remove()
        {
            await RemoveGroupAsync();
            // Runs after the await, so the popup stays open until every matching workspace has
            // been updated.
            NavigationProvider.Instance.ClosePopup();
        }

        /// <summary>
        /// Takes every workspace of the group out of it.
        /// </summary>
        public Task RemoveGroupAsync()
        {
            // Copied into a local before Task.Run, so the background work uses the name as it was
            // when the call started, even if a new message arrives meanwhile.
            var groupName = _currentGroupName;
            return Task.Run(() =>
            {
                List<DriveLocking.Interfaces.ILockableWorkspace> workspacesWithGroup = ItemsProvider.Instance.GetItems()
                    .OfType<DriveLocking.Interfaces.ILockableWorkspace>()
                    .Where(lockableWorkspace => lockableWorkspace.Workspace.Group == groupName)
                    .ToList();

                // Setting the groupname to empty for all workspaces with the group
                foreach (var workspace in workspacesWithGroup)
                {
                    ItemsProvider.Instance.SetWorkspaceGroup(workspace.Workspace, string.Empty);
                }
            });
        }

        private void Cancel()
        {
            NavigationProvider.Instance.ClosePopup();
        }
    }
}
