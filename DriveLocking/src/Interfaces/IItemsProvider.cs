using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DriveInfo = DriveMonitoring.DriveInfo;

namespace DriveLocking.Interfaces
{
    public interface IItemsProvider
    {
        int Count { get; }
        event NotifyCollectionChangedEventHandler ItemsChanged;
        ReadOnlyCollection<IItem> GetItems();
        void Clear();
        Task ProcessMountedDrivesAsync(List<DriveInfo> mountedDrives);
    }
}
