/*
 * Models a volume's own settings file: a skip flag and a list of workspaces, stamped with a
 * version. Every kind of change is funnelled into a single PropertyChanged event on this model,
 * which the provider answers by rewriting the file. That covers Ignore flipping, the Workspaces
 * collection being replaced, items being added or removed, and an item raising PropertyChanged.
 * Subscriptions to each workspace follow the items as they enter and leave the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Enabled.Json;

[Serializable]
public class EnabledByStorageModel : EnabledByStorageBase, System.ComponentModel.INotifyPropertyChanged
{

    [JsonProperty("ignore")]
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

    [JsonProperty("workspaces")]
    public ObservableCollection<EnabledByStorageWorkspaceModel> Workspaces
    {
        get
        {
            return this._workspaces;
        }
        set
        {
            // Moves all subscriptions from the old collection and its items to the new one, so
            // items in a discarded collection can no longer trigger saves; null is allowed on
            // either side.
            if (this._workspaces != value)
            {
                // Unsubscribe from old collection
                if (this._workspaces != null)
                {
                    this._workspaces.CollectionChanged -= Workspaces_CollectionChanged;
                    foreach (var workspace in this._workspaces)
                    {
                        workspace.PropertyChanged -= Workspace_PropertyChanged;
                    }
                }

                this._workspaces = value;

                // Subscribe to new collection
                if (this._workspaces != null)
                {
                    this._workspaces.CollectionChanged += Workspaces_CollectionChanged;
                    foreach (var workspace in this._workspaces)
                    {
                        workspace.PropertyChanged += Workspace_PropertyChanged;
                    }
                }

                this.NotifyPropertyChanged(nameof(Workspaces));
            }
        }
    }

    /// <summary>
    /// The constructors subscribe on the field directly rather than through the setter, so
    /// construction raises no PropertyChanged. Here Ignore keeps its default of false until the
    /// deserializer sets it.
    /// </summary>
    [JsonConstructor]
    public EnabledByStorageModel(Version version) : base(version)
    {
        _workspaces = new ObservableCollection<EnabledByStorageWorkspaceModel>();
        _workspaces.CollectionChanged += Workspaces_CollectionChanged;
    }

    /// <summary>
    /// New models take the latest version, 26.2.0.
    /// </summary>
    public EnabledByStorageModel(string rootPath) : base(GetLatestVersion)
    {
        RootPath = rootPath;
        Ignore = false;
        _workspaces = new ObservableCollection<EnabledByStorageWorkspaceModel>();
        _workspaces.CollectionChanged += Workspaces_CollectionChanged;
    }


    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged ([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke (this, new System.ComponentModel.PropertyChangedEventArgs (propertyName));
    }

    /// <summary>
    /// Keeps item subscriptions in step with the collection: adding one workspace subscribes it and
    /// removing it unsubscribes it. The change is then reported as a change of Workspaces.
    /// </summary>
    private void Workspaces_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
        {
            foreach (EnabledByStorageWorkspaceModel newItem in e.NewItems)
            {
                newItem.PropertyChanged += Workspace_PropertyChanged;
            }
        }
        if (e.OldItems != null)
        {
            foreach (EnabledByStorageWorkspaceModel oldItem in e.OldItems)
            {
                oldItem.PropertyChanged -= Workspace_PropertyChanged;
            }
        }
        NotifyPropertyChanged(nameof(Workspaces));
    }

    private void Workspace_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A Reset (Clear) names no removed items, so a workspace no longer listed unsubscribes here.
        if (sender is EnabledByStorageWorkspaceModel workspace && _workspaces?.Contains(workspace) != true)
        {
            workspace.PropertyChanged -= Workspace_PropertyChanged;
            return;
        }
        NotifyPropertyChanged(nameof(Workspaces));
    }

    private ObservableCollection<EnabledByStorageWorkspaceModel> _workspaces;
    private bool _ignore;

    private static Version GetLatestVersion
    {
        get
        {
            return new(26, 2, 0);
        }
    }
}
