/*
 * Binds a mapped network drive to the shared lockable-volume view model and adds no behavior of
 * its own.
 */
using DriveLocking.Items;
using Ixveno.ViewModels.LockableItemsViewModels.BaseClasses;

namespace Ixveno.ViewModels.LockableItemsViewModels
{
    public class MappedNetworkDriveViewModel : LockableVolumeViewModelAbstractBase
    {
        public MappedNetworkDriveViewModel(LockableMappedNetworkDrive volume) : base(volume)
        {
        }
    }
}
