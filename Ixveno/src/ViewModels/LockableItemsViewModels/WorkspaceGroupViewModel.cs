using CommunityToolkit.Mvvm.Input;
using FenleNex.Win.SharedDependencies.Utilities.Messenger;
using Ixveno.Helpers;
using Ixveno.Pages;
using Ixveno.ViewModels.LockableItemsViewModels.Interfaces;
using System.Windows.Input;

namespace Ixveno.ViewModels.LockableItemsViewModels
{
    /// <summary>
    /// A group of workspaces in the bin-locking list, shown by WorkspaceGroupView: its name, its
    /// workspaces, whether they are shared with everyone, and renaming or removing the group.
    /// </summary>
    public class WorkspaceGroupViewModel : ViewModelBase, IMainListItemViewModel
    {
        private bool _isVisible = true;

        public string DisplayName { get; }

        public IReadOnlyList<LockableWorkspaceViewModel> Workspaces { get; }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        public WorkspaceGroupState State
        {
            get
            {
                if (Workspaces.All(workspace => workspace.IsDefinedByStorage))
                    return WorkspaceGroupState.SHARED;
                return Workspaces.Any(workspace => workspace.IsDefinedByStorage) ? WorkspaceGroupState.MIXED : WorkspaceGroupState.UNSHARED;
            }
        }

        public ICommand RenameGroupClick { get; }
        public ICommand RemoveGroupClick { get; }

        public WorkspaceGroupViewModel(string name, IEnumerable<LockableWorkspaceViewModel> workspaces)
        {
            DisplayName = name;
            Workspaces = workspaces.OrderBy(workspace => workspace.DisplayName, StringComparer.CurrentCultureIgnoreCase).ToList();
            RenameGroupClick = new RelayCommand(RenameGroup);
            RemoveGroupClick = new RelayCommand(RemoveGroup);
        }

        // The popups learn the group from the message, sent once they are open.
        private void RenameGroup()
        {
            NavigationProvider.Instance.NavigatePopup(ApplicationPage.RenameWorkspaceGroup);
            Messenger.Send(new RenameWorkspaceGroupMessage(DisplayName));
        }

        private void RemoveGroup()
        {
            NavigationProvider.Instance.NavigatePopup(ApplicationPage.RemoveWorkspaceGroup);
            Messenger.Send(new RemoveWorkspaceGroupMessage(DisplayName));
        }
    }
}
