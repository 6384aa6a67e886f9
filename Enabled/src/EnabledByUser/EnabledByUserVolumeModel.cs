/*
 * Holds one volume's user choices: its path, whether to skip it, and whether to override the
 * volume's own setting. Each setter raises PropertyChanged only when the value actually changes,
 * and that event is what makes the provider merge and save. Assigning the same value triggers no
 * save.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Enabled.EnabledByUser;

[Serializable]
public class EnabledByUserVolumeModel : INotifyPropertyChanged
{
    [JsonProperty("Path")]
    public string Path
    {
        get { return _path; }
        set
        {
            if (_path != value)
            {
                _path = value;
                NotifyPropertyChanged(nameof(Path));
            }
        }
    }

    [JsonProperty("Ignore")]
    public bool Ignore
    {
        get { return _ignore; }
        set
        {
            if (_ignore != value)
            {
                _ignore = value;
                NotifyPropertyChanged(nameof(Ignore));
            }
        }
    }

    [JsonProperty("OverwriteEnabledByStorage")]
    public bool OverwriteEnabledByStorage
    {
        get { return _overwriteEnabledByStorage; }
        set
        {
            if (_overwriteEnabledByStorage != value)
            {
                _overwriteEnabledByStorage = value;
                NotifyPropertyChanged(nameof(OverwriteEnabledByStorage));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


    /// <summary>
    /// Defaults are set before any handler can be attached, so constructing never causes a save;
    /// both flags false is the state the provider removes from storage.
    /// </summary>
    public EnabledByUserVolumeModel()
    {
        Path = string.Empty;
        Ignore = false;
        OverwriteEnabledByStorage = false;
    }

    private string _path;
    private bool _ignore;
    private bool _overwriteEnabledByStorage;
}
