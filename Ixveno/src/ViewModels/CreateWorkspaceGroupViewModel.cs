/*
 * Backs the popup that names a group for a workspace. The workspace arrives beforehand in a
 * CreateWorkspaceGroupMessage, the user types a name, and Create assigns the workspace to that
 * group through the items provider and closes the popup. Cancel only closes it.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using DriveLocking;
using Ixveno.Helpers;
using FenleNex.Win.SharedDependencies.Utilities.Messenger;
using Workspaces.Interfaces;

namespace Ixveno.ViewModels
{
    public class CreateWorkspaceGroupViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until a CreateWorkspaceGroupMessage arrives; each later message replaces it.
        /// </summary>
        private IWorkspace? _workspace;
        private string _workspaceGroupName = string.Empty;

        public string WorkspaceGroupName
        {
            get => _workspaceGroupName;
            set
            {
                _workspaceGroupName = value;
                OnPropertyChanged(nameof(WorkspaceGroupName));
                // IsCreateEnabled is computed from the name, so its change is raised too and the
                // Create button's state follows each keystroke.
                OnPropertyChanged(nameof(IsCreateEnabled));
            }
        }

        public bool IsCreateEnabled => !string.IsNullOrWhiteSpace(WorkspaceGroupName);

        public ICommand CreateCommand { get; }
        public ICommand CancelCommand { get; }

        public CreateWorkspaceGroupViewModel()
        {
            CreateCommand = new RelayCommand(Create);
            CancelCommand = new RelayCommand(Cancel);

            Messenger.Subscribe<CreateWorkspaceGroupMessage>(this, OnCreateWorkspaceGroupMessage, false);
        }

        private void OnCreateWorkspaceGroupMessage(object? obj)
        {
            // Messages of other types are ignored, so the earlier workspace is kept.
            if (obj is CreateWorkspaceGroupMessage data)
            {
                _workspace = data.Workspace;
            }
        }

        private void Create()
        {
            CreateGroup();
            NavigationProvider.Instance.ClosePopup();
        }

        /// <summary>
        /// Puts the workspace of the message in the group named.
        /// </summary>
        public void CreateGroup()
        {
            // With no workspace yet, or a blank or whitespace-only name, nothing is assigned.
            // Create still closes the popup in that case.
            if(_workspace is not null && !string.IsNullOrWhiteSpace(WorkspaceGroupName))
            {
                ItemsProvider.Instance.SetWorkspaceGroup(_workspace, WorkspaceGroupName);
            }
        }

        private void Cancel()
        {
            NavigationProvider.Instance.ClosePopup();
        }
    }
}
