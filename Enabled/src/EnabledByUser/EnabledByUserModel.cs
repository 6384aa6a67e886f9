/*
 * Serializable list of per-volume user choices, stamped with a data-model version. Replacing the
 * whole Volumes collection raises PropertyChanged, which the provider answers by saving. Adding or
 * removing items inside the collection raises nothing here.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Enabled.EnabledByUser;

[Serializable]
public class EnabledByUserModel : EnabledByUserBase, System.ComponentModel.INotifyPropertyChanged
{
    [JsonProperty("Volumes")]
    public ObservableCollection<EnabledByUserVolumeModel> Volumes
    {
        get
        {
            return this._volumes;
        }

        set
        {
            if (this._volumes != value)
            {
                this._volumes = value;
                this.NotifyPropertyChanged(nameof(Volumes));
            }
        }
    }

    /// <summary>
    /// Json.NET calls this with the stored version; the list starts empty so a payload without
    /// Volumes still yields a non-null collection.
    /// </summary>
    [JsonConstructor]
    public EnabledByUserModel(int version) : base(version)
    {
        Volumes = new ObservableCollection<EnabledByUserVolumeModel>();
    }

    /// <summary>
    /// New models are stamped with the latest version, currently 1.
    /// </summary>
    public EnabledByUserModel(string rootPath) : base(GetLatestVersion)
    {
        RootPath = rootPath;
        Volumes = new ObservableCollection<EnabledByUserVolumeModel>();
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged ([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke (this, new System.ComponentModel.PropertyChangedEventArgs (propertyName));
    }

    private static int GetLatestVersion
    {
        get
        {
            return 1;
        }
    }

    private ObservableCollection<EnabledByUserVolumeModel> _volumes;
}
