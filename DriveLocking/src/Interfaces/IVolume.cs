using Enabled.EnabledByUser;
using Enabled.Json;

namespace DriveLocking.Interfaces
{
    /// <summary>
    /// A mounted drive in the items list, with the volume's own settings file (EnabledByStorage)
    /// and this user's choice for it (EnabledByUserVolume).
    /// </summary>
    public interface IVolume : IItem
    {
        string Mapping { get; }
        EnabledByStorageModel EnabledByStorage { get; }
        EnabledByUserVolumeModel EnabledByUserVolume { get; }
        void ReloadEnabledByStorage();
    }
}
