/*
 * A drive in the items list. Its drive letter keeps the "E:\" form, which is also its Path unless
 * a subclass sets another. The volume's settings file is read from the drive's root, and this
 * user's choice is looked up by Path; both are read on first use, and ReloadEnabledByStorage reads
 * the file again and tells listeners through PropertyChanged("EnabledByStorage").
 */
using DriveLocking.Interfaces;
using Enabled.EnabledByStorage;
using Enabled.EnabledByUser;
using Enabled.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DriveLocking.BaseClasses
{
    public abstract class VolumeAbstractBase : IVolume
    {
        private EnabledByStorageModel _enabledByStorage;
        private EnabledByUserVolumeModel _enabledByUserVolume;

        protected VolumeAbstractBase(string driveLetter) : this(driveLetter, string.Empty)
        {
        }

        protected VolumeAbstractBase(string driveLetter, string volumeLabel)
        {
            DriveLetter = driveLetter;
            Label = volumeLabel ?? string.Empty;
            Path = driveLetter;
        }

        public string DriveLetter { get; }
        public string Label { get; protected set; }
        public string Path { get; protected set; }
        public abstract string Mapping { get; }

        public EnabledByStorageModel EnabledByStorage => _enabledByStorage ??= EnabledByStorageProvider.GetEnabledByStorageModel(DriveLetter);

        public EnabledByUserVolumeModel EnabledByUserVolume => _enabledByUserVolume ??= EnabledByUserProvider.GetVolumeSettings(Path);

        public void ReloadEnabledByStorage()
        {
            _enabledByStorage = EnabledByStorageProvider.GetEnabledByStorageModel(DriveLetter);
            OnPropertyChanged(nameof(EnabledByStorage));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
