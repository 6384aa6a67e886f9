/*
 * Contract for a workspace view model that covers group membership, reachability, whether storage
 * defines it, and enablement for everyone. IsEnabledForEveryone and the commands are settable, and
 * the other state is read-only. The commands cover enabling, disabling, sharing and removal, along
 * with group creation, assignment and removal. A separate command refreshes AvailableGroupNames,
 * which the view model exposes only as a read-only list.
 */
using System.Windows.Input;

namespace Ixveno.ViewModels.LockableItemsViewModels.Interfaces;

public interface ILockableWorkspaceViewModel
{
    string Group { get; }
    IReadOnlyList<string> AvailableGroupNames { get; }
    bool IsReachable { get; }
    bool IsDefinedByStorage { get; }
    bool CanBePromotedToDefinedByStorage { get; }
    bool IsParentDiskWritable { get; }
    string EnableMenuItemDisplayName { get; }
    bool IsEnabledForEveryone { set; get; }
    bool IsMenuItemEnableForEveryoneVisible { get; }
    bool IsMenuItemDisableForEveryoneVisible { get; }
    ICommand? DisableWorkspaceClick { set; get; }
    ICommand? EnableWorkspaceClick { set; get; }
    ICommand? RemoveWorkspaceClick { set; get; }
    ICommand? ShareWorkspaceClick { set; get; }
    ICommand? UnshareWorkspaceClick { set; get; }
    ICommand? EnableWorkspaceForEveryoneClick { set; get; }
    ICommand? DisableWorkspaceForEveryoneClick { set; get; }
    ICommand? CreateWorkspaceGroupClick { set; get; }
    ICommand? SetWorkspaceGroupClick { set; get; }
    ICommand? RemoveFromGroupClick { set; get; }
    ICommand? RefreshAvailableGroupsCommand { set; get; }
}
