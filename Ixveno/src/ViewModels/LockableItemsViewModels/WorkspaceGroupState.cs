/*
 * Sharing states of a workspace group, with MIXED beside shared and unshared.
 */
namespace Ixveno.ViewModels.LockableItemsViewModels;

public enum WorkspaceGroupState
{
    UNSHARED = 0,
    SHARED = 1,
    MIXED = 2
}
