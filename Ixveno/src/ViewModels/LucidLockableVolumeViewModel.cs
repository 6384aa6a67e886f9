/*
 * Binds a LucidLockableVolume to the shared volume base; its constructor accepts only that volume
 * type and adds no further behaviour.
 */
using DriveLocking;
using Ixveno.Helpers;
using Ixveno.Pages;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;

namespace Ixveno.ViewModels
{
    public class LucidLockableVolumeViewModel : LockableVolumeViewModelBase
    {
        public LucidLockableVolumeViewModel(LucidLockableVolume volume) : base(volume)
        {        
        }
    }
}
