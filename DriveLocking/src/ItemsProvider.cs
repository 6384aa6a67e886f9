/*
 * Keeps one shared list of drive and workspace items for drive locking. The list is filled from
 * drive-monitor and workspace-manager events and from an explicit scan of mounted drives. Each
 * drive goes through ProcessDrive, which picks an item type by volume label and drive type, then
 * hands the workspaces defined by the drive's storage file to WorkspaceManager. Workspace events
 * add a LockableWorkspace that replaces the volume with the same mapping. A group of methods edits
 * the storage-defined workspace models on the volume a workspace maps to, then updates
 * WorkspaceManager; readers get copied snapshots from GetItems.
 */
using DriveLocking.Helpers;
using DriveLocking.Interfaces;
using DriveLocking.Items;
using DriveMonitoring;
using Enabled.Json;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using log4net;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Workspaces;
using Workspaces.Interfaces;
using DriveInfo = DriveMonitoring.DriveInfo;

namespace DriveLocking;

public partial class ItemsProvider : IItemsProvider
{
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Serialises the snapshot copies made in GetItems.
    /// </summary>
    private readonly object _lockGetItems = new();

    /// <summary>
    /// Live list of items; every change is re-raised as ItemsChanged, and GetItems hands out copies
    /// of it.
    /// </summary>
    private readonly ObservableCollection<IItem> _items;

    /// <summary>
    /// Command name handed to LucidLinkHelper when a LucidLink filespace is checked.
    /// </summary>
    private const string LUCIDLINK_CLI_COMMAND = "lucid3";
    /// <summary>
    /// Matched anywhere in a volume label, ignoring case.
    /// </summary>
    private const string LUCIDLINK_VOLUME_LABEL = "LucidLink";
    /// <summary>
    /// Matched only at the start of a volume label, ignoring case, and tested after the LucidLink
    /// label.
    /// </summary>
    private const string SUITE_VOLUME_LABEL = "Suite";

    // The LucidLink clients allowed without update entitlement: every 3.0.x.
    private static readonly Version LucidLinkAllowedVersionMax = new(3, 0, int.MaxValue);

    /// <summary>
    /// Private, so Instance is the only object; subscribing here means drive and workspace events
    /// feed the list as soon as Instance is first touched.
    /// </summary>
    private ItemsProvider()
    {
        _items = [];
        // Forwards collection changes unchanged, so subscribers see the collection as sender
        // rather than this provider.
        _items.CollectionChanged += (sender, e) => { ItemsChanged?.Invoke(sender, e); };
        DriveMonitor.Instance.DriveAdded += DriveMonitor_DriveAdded;
        DriveMonitor.Instance.DriveRemoved += DriveMonitor_DriveRemoved;
        DriveMonitor.Instance.DriveChanged += DriveMonitor_DriveChanged;
        WorkspaceManager.Instance.WorkspaceAdded += WorkspaceAdded;
        WorkspaceManager.Instance.WorkspaceRemoved += WorkspaceRemoved;
    }

    public static ItemsProvider Instance { get; } = new();

    public int Count => _items.Count;

    public event NotifyCollectionChangedEventHandler ItemsChanged;

    public void Clear()
    {
        // ObservableCollection.Clear raises one Reset change, which ItemsChanged passes on.
        _items.Clear();
    }


    /// <summary>
    /// Copies the items under the lock into a list presized with SetCount and filled through its
    /// span, so callers can enumerate while the live list changes. With three items, count is 3,
    /// SetCount makes slots 0 to 2, and the loop fills them in list order.
    /// </summary>
    public ReadOnlyCollection<IItem> GetItems()
    {
        lock (_lockGetItems)
        {
            var count = _items.Count;
            var itemsList = new List<IItem>(count);
            CollectionsMarshal.SetCount(itemsList, count);

            var span = CollectionsMarshal.AsSpan(itemsList);
            var i = 0;

            foreach (var item in _items)
            {
                span[i] = item;
                i++;
            }

            return new ReadOnlyCollection<IItem>(itemsList);
        }
    }

    public bool AnyLockableItems()
    {
        // True when at least one item is anything other than a NonLockableFixedDrive; an empty
        // list gives false.
        return Instance.GetItems().Any(static item => item is not NonLockableFixedDrive);
    }

    /// <summary>
    /// Groups drive letters by mapping path and skips volumes without a mapping; two drives mapped
    /// to the same path give one key holding both letters.
    /// </summary>
    public ILookup<string, string> GetMappedPathsForAllDrives()
    {
        return GetItems()
            .Where(static volume => volume is IVolume)
            .Cast<IVolume>()
            .Where(static volume => !string.IsNullOrEmpty(volume.Mapping))
            .ToLookup(static p => p.Mapping, static p => p.DriveLetter);
    }

    /// <summary>
    /// Joins each volume's letter with its model path stripped of slashes, so "E:\" and
    /// "/Projects/A/" give "E:\Projects/A". Only existing directories count, and for a repeated
    /// path TryAdd keeps the first (Disabled, Group) pair.
    /// </summary>
    public Dictionary<string, (bool, string)> GetWorkspacesPathsDefinedByStorageForAllDrives()
    {
        var itemsCast = GetItems()
            .Where(static volume => volume is IVolume)
            .Cast<IVolume>();
        var workspacesPathsByStorage = new Dictionary<string, (bool, string)>();

        foreach (var volume in itemsCast)
            foreach (var workspaceModel in volume.EnabledByStorage.Workspaces)
            {
                var path = Path.Combine(volume.DriveLetter, workspaceModel.Path.Trim('/'));
                if (Directory.Exists(path)) workspacesPathsByStorage.TryAdd(path, (workspaceModel.Disabled, workspaceModel.Group));
            }

        return workspacesPathsByStorage;
    }

    public void ReloadEnabledByStorageForAllDrives()
    {
        foreach (var volume in GetItems()
                     .Where(static volume => volume is IVolume)
                     .Cast<IVolume>())
            volume.ReloadEnabledByStorage();
    }

    /// <summary>
    /// Uses the first volume whose letter or non-empty mapping prefixes the workspace's mapping;
    /// with none, nothing changes. The model path drops the two-character drive prefix, uses
    /// forward slashes and has no leading slash, so "E:\Projects\A" becomes "Projects/A".
    /// </summary>
    public void AddEnabledByStorageWorkspaceModel(IWorkspace workspace, bool disabled)
    {
        var mappedVolume = _items
            .Where(static item => item is IVolume)
            .Cast<IVolume>()
            .FirstOrDefault(volume => workspace.Mapping.StartsWith(volume.DriveLetter) ||
                                      (!string.IsNullOrEmpty(volume.Mapping) &&
                                       workspace.Mapping.StartsWith(volume.Mapping)));

        if (mappedVolume == null) return;

        var newModel = new EnabledByStorageWorkspaceModel(
            Path.GetFullPath(workspace.Path)[2..].Replace('\\', '/').TrimStart('/'),
            null,
            workspace.Group,
            disabled);

        mappedVolume.EnabledByStorage.Workspaces.Add(newModel);
        WorkspaceManager.Instance.ConvertToDefinedByStorage(workspace);
        // Enabled-for-everyone is the inverse of the stored Disabled flag, as in
        // SetEnabledByStorageWorkspaceModelDisabledState.
        workspace.IsEnabledForEveryone = !disabled;
    }

    public void RemoveEnabledByStorageWorkspaceModel(IWorkspace workspace)
    {
        var mappedVolume = _items
            .Where(static item => item is IVolume)
            .Cast<IVolume>()
            .FirstOrDefault(volume => workspace.Mapping.StartsWith(volume.DriveLetter) ||
                                      (!string.IsNullOrEmpty(volume.Mapping) &&
                                       workspace.Mapping.StartsWith(volume.Mapping)));

        if (mappedVolume == null) return;

        // Same path form as AddEnabledByStorageWorkspaceModel writes, so a model added there
        // matches here.
        var path = Path.GetFullPath(workspace.Path)[2..];
        var unixStylePath = path.Replace('\\', '/').TrimStart('/');

        // Collected into a list first so removal doesn't alter the sequence being enumerated;
        // every model with that path is removed, duplicates included.
        var workspacesForDeletion = mappedVolume.EnabledByStorage.Workspaces
            .Where(workspaceModel => workspaceModel.Path == unixStylePath)
            .ToList();

        foreach (var workspaceModel in workspacesForDeletion)
            mappedVolume.EnabledByStorage.Workspaces.Remove(workspaceModel);

        // Runs whenever a volume was found, even if no model matched.
        WorkspaceManager.Instance.ConvertToDefinedByUser(workspace);
    }

    public void SetEnabledByStorageWorkspaceModelDisabledState(IWorkspace workspace, bool disabled)
    {
        var mappedVolume = _items
            .Where(static item => item is IVolume)
            .Cast<IVolume>()
            .FirstOrDefault(volume => workspace.Mapping.StartsWith(volume.DriveLetter) ||
                                      (!string.IsNullOrEmpty(volume.Mapping) &&
                                       workspace.Mapping.StartsWith(volume.Mapping)));

        if (mappedVolume == null) return;

        var path = Path.GetFullPath(workspace.Path)[2..];
        var unixStylePath = path.Replace('\\', '/').TrimStart('/');

        // The null-conditional makes a null Workspaces list behave like no match.
        var existedWorkspace = mappedVolume.EnabledByStorage.Workspaces
            ?.FirstOrDefault(workspaceModel => workspaceModel.Path == unixStylePath);

        // The workspace's flag changes only when a stored model was found.
        if (existedWorkspace != null)
        {
            existedWorkspace.Disabled = disabled;
            workspace.IsEnabledForEveryone = !disabled;
        }
    }

    public void SetWorkspaceGroup(IWorkspace workspace, string group)
    {
        // Only storage-defined workspaces have a model on a volume to update; the manager's group
        // is set in every case below.
        if (workspace.IsDefinedByStorage)
        {
            var mappedVolume = _items
                .Where(static item => item is IVolume)
                .Cast<IVolume>()
                .FirstOrDefault(volume => workspace.Mapping.StartsWith(volume.DriveLetter) ||
                                          (!string.IsNullOrEmpty(volume.Mapping) &&
                                           workspace.Mapping.StartsWith(volume.Mapping)));

            if (mappedVolume != null)
            {
                var path = Path.GetFullPath(workspace.Path)[2..];
                var unixStylePath = path.Replace('\\', '/').TrimStart('/');

                var existedWorkspace = mappedVolume.EnabledByStorage.Workspaces
                    ?.FirstOrDefault(workspaceModel => workspaceModel.Path == unixStylePath);

                if (existedWorkspace != null) existedWorkspace.Group = group;
            }
        }

        WorkspaceManager.Instance.SetGroup(workspace, group);
    }

    /// <summary>
    /// Drives are processed one at a time in list order; a failure is logged and the loop moves on.
    /// Each is passed as existing, so the log says "Mounted".
    /// </summary>
    public async Task ProcessMountedDrivesAsync(List<DriveInfo> mountedDrives)
    {
        foreach (var drive in mountedDrives)
            try
            {
                await ProcessDrive(drive.Name, drive.VolumeName, drive.DriveType, true);
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in {nameof(ProcessMountedDrivesAsync)}. Message: {e.Message}");
            }
    }

    public bool IsHostingWorkspaceAllowed(string path)
    {
        // The path's first character is compared, ignoring case, with the letters of cloud-storage
        // items: "l:\work" matches an "L:\" item and gets its IsAllowed. Paths on drives with no
        // cloud-storage item are allowed.
        if (string.IsNullOrEmpty(path)) return false;

        var cloudStorage = _items?.FirstOrDefault(
            item => item is ICloudStorage &&
                    item.DriveLetter.StartsWith(path[0].ToString(), StringComparison.InvariantCultureIgnoreCase)
        ) as ICloudStorage;

        return cloudStorage is null || cloudStorage.IsAllowed;
    }

    private void DriveMonitor_DriveAdded(
        object sender,
        string driveLetter,
        string volumeLabel,
        DriveType type,
        long totalSize,
        long totalFreeSpace,
        string serialNumber,
        string providerName,
        bool existingDrive
    )
    {
        try
        {
            // A drive that is itself a workspace is left to the workspace events.
            if (WorkspaceManager.Instance.IsWorkspace(driveLetter + "\\")) return;
            // Not awaited: the handler returns at once while the drive, including any LucidLink
            // check, is processed in the background.
            _ = ProcessDrive(driveLetter + "\\", volumeLabel, type, existingDrive);
        }
        catch (Exception e)
        {
            _logger.Error($"Exception in {nameof(DriveMonitor_DriveAdded)}. Message: {e.Message}");
        }
    }

    private void DriveMonitor_DriveRemoved(object sender, string driveLetter)
    {
        if (WorkspaceManager.Instance.IsWorkspace(driveLetter)) return;

        // Prefix match, so an event letter "E:" finds the item stored as "E:\".
        var removedVolume = _items?.OfType<IVolume>().FirstOrDefault(volume => volume.DriveLetter.StartsWith(driveLetter));

        if (removedVolume is null) return;

        _items?.Remove(removedVolume);
    }

    private void DriveMonitor_DriveChanged(
        object sender,
        string driveLetter,
        string volumeLabel,
        DriveType type,
        long totalSize,
        long totalFreeSpace,
        string serialNumber,
        string providerName)
    {
        try
        {
            if (WorkspaceManager.Instance.IsWorkspace(driveLetter)) return;

            // A drive whose letter already begins an item's letter is not added again.
            if (_items.Any(volume => volume?.DriveLetter.StartsWith(driveLetter) ?? false)) return;

            // Passed as not existing, so a drive found through a change is logged as "New".
            _ = ProcessDrive(driveLetter + "\\", volumeLabel, type, false);
        }
        catch (Exception e)
        {
            _logger.Error($"Exception in {nameof(DriveMonitor_DriveChanged)}. Message: {e.Message}");
        }
    }

    private void WorkspaceAdded(object sender, WorkspaceEventArgs e)
    {
        var workspace = e.Workspace;

        // Skips null and workspaces that already have an item, so repeated events add nothing.
        if (workspace == null || _items.OfType<ILockableWorkspace>().Any(item => item.Workspace == workspace)) return;

        var lockableWorkspace = new LockableWorkspace(workspace);
        _items.Add(lockableWorkspace);

        // Workspaces on a disallowed cloud storage are disabled in WorkspaceManager and marked not
        // allowed.
        if (!Instance.IsHostingWorkspaceAllowed(workspace.Mapping))
        {
            WorkspaceManager.Instance.Disable(workspace);
            lockableWorkspace.SetAllowed(false);
        }
        else
        {
            lockableWorkspace.SetAllowed(true);
        }

        // The volume with exactly the same mapping is dropped so the workspace item replaces it;
        // with no such volume Remove gets null and changes nothing.
        var mappedVolume = _items
            .Where(static item => item is IVolume)
            .Cast<IVolume>()
            .FirstOrDefault(volume => volume.Mapping == workspace.Mapping);

        _items.Remove(mappedVolume);

        _logger.Info($@"Lockable volume path: {lockableWorkspace.DriveLetter} - {lockableWorkspace.Path}");
    }

    private void WorkspaceRemoved(object sender, WorkspaceEventArgs e)
    {
        var workspace = e.Workspace;

        if (workspace == null) return;

        var lockableWorkspace = _items
            .Where(static item => item is ILockableWorkspace)
            .Cast<ILockableWorkspace>()
            .FirstOrDefault(lockableWorkspace => lockableWorkspace.Workspace == workspace);

        // If no item wraps the workspace, Remove gets null and the list stays as is.
        _items.Remove(lockableWorkspace);
    }

    /// <summary>
    /// Same path building as GetWorkspacesPathsDefinedByStorageForAllDrives, limited to one volume;
    /// TryAdd keeps the first model for a repeated path.
    /// </summary>
    private Dictionary<string, (bool, string)>
        GetWorkspacesPathsDefinedByStorageForDrive(IVolume volume, bool proFeatures)
    {
        var workspacesPathsByStorage = new Dictionary<string, (bool, string)>();

        foreach (var workspaceModel in volume.EnabledByStorage.Workspaces)
        {
            var path = Path.Combine(volume.DriveLetter, workspaceModel.Path.Trim('/'));
            if (Directory.Exists(path)) workspacesPathsByStorage.TryAdd(path, (workspaceModel.Disabled, workspaceModel.Group));
        }

        return workspacesPathsByStorage;
    }

    /// <summary>
    /// Adds a mounted drive to the items: a LucidLink filespace or a Suite drive by its label
    /// (the filespace allowed by its client's version and the licence's update entitlement), else
    /// a mapped network drive or a fixed drive; other drive types, workspace drives and drives
    /// already listed are skipped. The workspaces the drive's storage file defines go on to
    /// WorkspaceManager when the licence has the Pro features.
    /// </summary>
    private async Task ProcessDrive(string driveLetter, string volumeLabel, DriveType type, bool existingDrive)
    {
        // The scan names a drive "E:", its events "E:\": items keep the "E:\" form, so that paths
        // combined with the letter start at the drive's root.
        if (driveLetter.EndsWith(':')) driveLetter += "\\";

        // Letters are compared ignoring case, so "e:\" and "E:\" count as the same item; workspace
        // drives are skipped too.
        if (WorkspaceManager.Instance.IsWorkspace(driveLetter) ||
            _items.Any(item => string.Equals(item.DriveLetter, driveLetter, StringComparison.OrdinalIgnoreCase))) return;

        IVolume volume;
        // The LucidLink label is tried first and may appear anywhere, so "My LucidLink Space"
        // becomes a filespace whatever the drive type. A null label skips both label tests and
        // falls through to the drive type.
        if (volumeLabel?.Contains(LUCIDLINK_VOLUME_LABEL, StringComparison.OrdinalIgnoreCase) == true)
        {
            var filespace = new LucidLinkFilespace(driveLetter, volumeLabel);
            // Awaited before the item is added, so the filespace enters the list with its allowed
            // state already set.
            filespace.SetAllowed(await LucidLinkHelper.IsFilespaceAllowed(LUCIDLINK_CLI_COMMAND, driveLetter, LucidLinkAllowedVersionMax));
            volume = filespace;
        }
        else if (volumeLabel?.StartsWith(SUITE_VOLUME_LABEL, StringComparison.OrdinalIgnoreCase) == true)
        {
            var suiteDrive = new SuiteDrive(driveLetter, volumeLabel);
            // Suite drives are allowed without any check.
            suiteDrive.SetAllowed(true);
            volume = suiteDrive;
        }
        else if (type == DriveType.Network)
        {
            volume = new LockableMappedNetworkDrive(driveLetter);
        }
        else if (type == DriveType.Fixed)
        {
            volume = new NonLockableFixedDrive(driveLetter);
        }
        else
        {
            // Removable, optical and other drive types get no item and no storage-defined
            // workspaces.
            return;
        }

        _items.Add(volume);
        _logger.Info($"{(existingDrive ? "Mounted" : "New")} drive {driveLetter} added as {volume.GetType().Name}");

        // A missing controller or licence counts as no Pro features.
        var proFeatures = LicenseController.Instance?.LicenseInformation?.Pro == true;
        // Paths are computed for every added drive but passed on only with Pro features and at
        // least one existing directory; the mapped-paths lookup already includes this drive.
        var workspacesPathsByStorage = GetWorkspacesPathsDefinedByStorageForDrive(volume, proFeatures);
        if (proFeatures && workspacesPathsByStorage.Count > 0)
        {
            await WorkspaceManager.Instance.RefreshDefinedByStorageWorkspacesAsync(workspacesPathsByStorage, GetMappedPathsForAllDrives());
        }
    }
}
