/*
 * One workspace defined by a volume's settings file: its folder relative to the volume root
 * ("Projects/Alpha", '/'-separated), an id, its group and whether it is disabled for everyone.
 * Disabled and Group raise PropertyChanged on a real change, so the file is saved.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Enabled.Json;

public class EnabledByStorageWorkspaceModel : INotifyPropertyChanged
{
    [JsonProperty("path")]
    public string Path { get; }

    [JsonProperty("id")]
    public string Id { get; }

    [JsonProperty("group")]
    public string Group
    {
        get { return _group; }
        set
        {
            if (_group != value)
            {
                _group = value;
                NotifyPropertyChanged(nameof(Group));
            }
        }
    }

    [JsonProperty("disabled")]
    public bool Disabled
    {
        get { return _disabled; }
        set
        {
            if (_disabled != value)
            {
                _disabled = value;
                NotifyPropertyChanged(nameof(Disabled));
            }
        }
    }

    [JsonConstructor]
    public EnabledByStorageWorkspaceModel(string path, string id, string group, bool disabled)
    {
        Path = path;
        Id = id;
        _group = group;
        _disabled = disabled;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private string _group;
    private bool _disabled;
}
