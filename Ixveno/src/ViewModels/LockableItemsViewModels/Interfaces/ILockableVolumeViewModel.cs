/*
 * Contract for a volume view model that keeps the storage and user ignore flags separate, with a
 * command to set and a command to clear each one, plus overwrite and disk-writability flags.
 */
using System.Windows.Input;

namespace Ixveno.ViewModels.LockableItemsViewModels.Interfaces;

public interface ILockableVolumeViewModel
{
    bool IsIgnored { get; }
    bool IsIgnoredByStorage { set; get; }
    bool IsIgnoredByUser { set; get; }
    bool IsOverwriteEnabledByStorage { set; get; }
    bool CanBeIgnoredByStorage { get; }
    bool IsDiskWritable { get; }
    ICommand? IgnoreVolumeForStorageClick { set; get; }
    ICommand? IgnoreVolumeForUserClick { set; get; }
    ICommand? UnignoreVolumeForStorageClick { set; get; }
    ICommand? UnignoreVolumeForUserClick { set; get; }
}
