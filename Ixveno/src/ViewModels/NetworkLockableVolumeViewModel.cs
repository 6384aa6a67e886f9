/*
 * Binds a NetworkLockableVolume to the shared volume base; its constructor accepts only that
 * volume type and adds no further behaviour.
 */
using DriveLocking;
using Ixveno.Pages;
using Ixveno.Helpers;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;

namespace Ixveno.ViewModels
{
    public class NetworkLockableVolumeViewModel : LockableVolumeViewModelBase
    {
        public NetworkLockableVolumeViewModel(NetworkLockableVolume volume) : base(volume)
        {         
        }
    }
}
