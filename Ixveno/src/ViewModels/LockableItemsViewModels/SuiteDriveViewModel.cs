/*
 * Presents a SuiteDrive volume with its path as the tooltip, falling back to a gray status brush
 * when the drive is not allowed.
 */
using DriveLocking;
using DriveLocking.Interfaces;
using DriveLocking.Items;
using System.Windows.Media;
using Ixveno.ViewModels.LockableItemsViewModels.BaseClasses;
using System.Text.Json;

namespace Ixveno.ViewModels.LockableItemsViewModels
{
    public class SuiteDriveViewModel : LockableVolumeViewModelAbstractBase
    {
        public SuiteDriveViewModel(IVolume volume) : base(volume)
        {
        }
        public override string ToolTip => Volume.Path;

        public override SolidColorBrush Status => IsAllowed ? base.Status : new SolidColorBrush(Colors.Gray);

        /// <summary>
        /// Volume must be a SuiteDrive, or this cast throws.
        /// </summary>
        public bool IsAllowed => ((SuiteDrive)Volume).IsAllowed;
    }
}
