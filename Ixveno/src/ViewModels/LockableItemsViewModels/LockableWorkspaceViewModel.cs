/*
 * Wraps a single lockable workspace item for the view, handing it unchanged to the shared
 * workspace base class.
 */
using DriveLocking;
using Ixveno.ViewModels.LockableItemsViewModels.BaseClasses;

namespace Ixveno.ViewModels.LockableItemsViewModels
{
    public class LockableWorkspaceViewModel : LockableWorkspaceViewModelAbstractBase
    {
        public LockableWorkspaceViewModel(DriveLocking.Items.LockableWorkspace volume) : base(volume)
        {
        }
    }
}
