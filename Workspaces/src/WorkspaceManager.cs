/*
 * Keeps the user's workspaces: folders mounted as drive letters (subst), from the letter in the
 * WorkspaceStartDriveLetter setting up to Z. A workspace keeps its letter while it is disabled.
 * The list is saved as WorkspaceJsonModel entries in Workspaces.json in the app data folder and
 * read on first use. WorkspaceAdded and WorkspaceRemoved tell the items list; a folder that cannot
 * be a workspace sets ErrorCode and raises WorkspaceError.
 */
using DriveMonitoring;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using log4net;
using Newtonsoft.Json;
using Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Workspaces.Helper;
using Workspaces.Interfaces;

namespace Workspaces
{
    public class WorkspaceManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string WORKSPACES_FILE_NAME = "Workspaces.json";

        private readonly object _lock = new();
        private List<Workspace> _workspaces;

        public static WorkspaceManager Instance { get; } = new();

        public event EventHandler<WorkspaceEventArgs> WorkspaceAdded;
        public event EventHandler<WorkspaceEventArgs> WorkspaceRemoved;
        public event EventHandler<WorkspaceEventArgs> WorkspaceParentDriveUnmounted;
        public event EventHandler WorkspaceError;

        public WorkspaceErrorCode ErrorCode { get; private set; }

        private WorkspaceManager()
        {
            DriveMonitor.Instance.DriveAdded += DriveMonitor_DriveAdded;
            DriveMonitor.Instance.DriveRemoved += DriveMonitor_DriveRemoved;
        }

        private static string FilePath => Path.Combine(SettingProvider.Instance.AppDataPath, WORKSPACES_FILE_NAME);

        /// <summary>
        /// True when the drive letter (first character of "E:" or "E:\") belongs to a workspace.
        /// </summary>
        public bool IsWorkspace(string driveLetter)
        {
            if (string.IsNullOrEmpty(driveLetter)) return false;

            var letter = char.ToUpperInvariant(driveLetter[0]);
            return GetWorkspaces().Any(workspace => workspace.DriveLetter == letter);
        }

        /// <summary>
        /// Adds the folder as an enabled workspace defined by the user; a folder already in the list
        /// gives its workspace, one that cannot be a workspace gives null and raises WorkspaceError.
        /// </summary>
        public IWorkspace Add(string path)
        {
            return Add(path, false, string.Empty, true);
        }

        /// <summary>
        /// Mounts the enabled workspaces and announces every workspace to the items list.
        /// </summary>
        public Task AddAllAsync()
        {
            return Task.Run(() =>
            {
                foreach (var workspace in GetWorkspaces())
                {
                    if (workspace.IsEnabled)
                    {
                        Enable(workspace);
                    }
                    else
                    {
                        workspace.IsReachable = Directory.Exists(workspace.Path);
                    }

                    WorkspaceAdded?.Invoke(this, new WorkspaceEventArgs(workspace));
                }
            });
        }

        /// <summary>
        /// Takes the workspaces the volumes' storage files define (path with its disabled flag and
        /// group) into the list: new ones are added, known ones (by path or by the folder behind a
        /// mapped or subst letter) take the storage's state.
        /// </summary>
        public Task RefreshDefinedByStorageWorkspacesAsync(Dictionary<string, (bool disabled, string group)> workspacesPathsByStorage, ILookup<string, string> mappedPaths)
        {
            return Task.Run(() =>
            {
                foreach (var (path, (disabled, group)) in workspacesPathsByStorage)
                {
                    var mappedPath = GetMappedPath(path, mappedPaths);
                    var workspace = Find(path) ?? GetWorkspaces().FirstOrDefault(w => IsSamePath(w.Mapping, mappedPath));
                    if (workspace is null)
                    {
                        Add(path, true, group, !disabled);
                        continue;
                    }

                    workspace.IsDefinedByStorage = true;
                    workspace.IsEnabledForEveryone = !disabled;
                    workspace.Group = group ?? string.Empty;
                    if (disabled && workspace.IsEnabled)
                    {
                        Disable(workspace);
                    }
                    Save();
                }
            });
        }

        public void Enable(IWorkspace workspace)
        {
            if (workspace is not Workspace entry) return;

            entry.IsReachable = Directory.Exists(entry.Path);
            if (!entry.IsReachable)
            {
                _logger.Warn($"Workspace {entry.Path} not found");
            }
            else
            {
                try
                {
                    entry.DriveLetter = GetDriveLetter(entry);
                    entry.Mount();
                    entry.IsEnabled = true;
                    _logger.Info($"Workspace {entry.Path} enabled as {entry.DriveLetter}:");
                }
                catch (WorkspaceException e)
                {
                    ReportError(e);
                }
            }
            Save();
        }

        public void Disable(IWorkspace workspace)
        {
            if (workspace is not Workspace entry) return;

            if (entry.IsEnabled)
            {
                entry.Unmount();
                entry.IsEnabled = false;
                _logger.Info($"Workspace {entry.Path} disabled");
            }
            Save();
        }

        public void DisableAll()
        {
            foreach (var workspace in GetWorkspaces().Where(workspace => workspace.IsEnabled))
            {
                Disable(workspace);
            }
        }

        public void Remove(IWorkspace workspace)
        {
            if (workspace is not Workspace entry) return;

            if (entry.IsEnabled)
            {
                entry.Unmount();
            }
            lock (_lock)
            {
                _workspaces.Remove(entry);
            }
            Save();
            _logger.Info($"Workspace {entry.Path} removed");
            WorkspaceRemoved?.Invoke(this, new WorkspaceEventArgs(workspace));
        }

        public void SetGroup(IWorkspace workspace, string group)
        {
            if (workspace is not Workspace entry) return;

            entry.Group = group ?? string.Empty;
            Save();
        }

        public void ConvertToDefinedByStorage(IWorkspace workspace)
        {
            if (workspace is not Workspace entry) return;

            entry.IsDefinedByStorage = true;
            Save();
        }

        public void ConvertToDefinedByUser(IWorkspace workspace)
        {
            if (workspace is not Workspace entry) return;

            entry.IsDefinedByStorage = false;
            entry.IsEnabledForEveryone = true;
            Save();
        }

        private Workspace Add(string path, bool isDefinedByStorage, string group, bool isEnabled)
        {
            var existing = Find(path);
            if (existing is not null) return existing;

            var workspace = new Workspace
            {
                Id = Guid.NewGuid().ToString(),
                Path = path,
                IsDefinedByStorage = isDefinedByStorage,
                IsEnabledForEveryone = !isDefinedByStorage || isEnabled,
                Group = group ?? string.Empty
            };
            try
            {
                workspace.Mapping = GetMapping(path);
            }
            catch (WorkspaceException e)
            {
                ReportError(e);
                return null;
            }

            lock (_lock)
            {
                _workspaces.Add(workspace);
            }
            if (isEnabled)
            {
                Enable(workspace);
            }
            else
            {
                workspace.IsReachable = Directory.Exists(path);
                Save();
            }

            _logger.Info($"Workspace {path} added");
            WorkspaceAdded?.Invoke(this, new WorkspaceEventArgs(workspace));
            return workspace;
        }

        private List<Workspace> GetWorkspaces()
        {
            lock (_lock)
            {
                if (_workspaces is null)
                {
                    _workspaces = Load();
                    foreach (var workspace in _workspaces)
                    {
                        try
                        {
                            workspace.Mapping = GetMapping(workspace.Path);
                        }
                        catch (WorkspaceException)
                        {
                            workspace.Mapping = workspace.Path;
                        }
                    }
                }
                return _workspaces.ToList();
            }
        }

        private Workspace Find(string path)
        {
            return GetWorkspaces().FirstOrDefault(workspace => IsSamePath(workspace.Path, path));
        }

        private static bool IsSamePath(string path, string otherPath)
        {
            return string.Equals(Path.GetFullPath(path).TrimEnd('\\', '/'), Path.GetFullPath(otherPath).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A path on a letter that is mapped ("Z:\Projects" with Z: for "\\server\share") as the
        /// folder behind the letter ("\\server\share\Projects").
        /// </summary>
        private static string GetMappedPath(string path, ILookup<string, string> mappedPaths)
        {
            foreach (var mapping in mappedPaths)
            {
                var letter = mapping.FirstOrDefault(letter => path.StartsWith(letter, StringComparison.OrdinalIgnoreCase));
                if (letter is not null)
                {
                    return Path.Combine(mapping.Key, path[letter.Length..].TrimStart('\\', '/'));
                }
            }
            return path;
        }

        /// <summary>
        /// Checks the folder's parent drive and gives the folder as reached behind a subst or mapped
        /// letter; throws the WorkspaceException that names why the folder cannot be a workspace.
        /// </summary>
        private string GetMapping(string path)
        {
            if (path.StartsWith(@"\\"))
            {
                throw new WorkspaceUNCPathException($"{path} is a UNC path");
            }
            if (IsWorkspace(path))
            {
                throw new WorkspaceMountPointException($"{path} lies on a workspace drive");
            }

            var root = Path.GetPathRoot(path);
            System.IO.DriveType driveType;
            try
            {
                driveType = new System.IO.DriveInfo(root).DriveType;
            }
            catch (Exception e)
            {
                throw new WorkspaceNoPropertiesForParentDriveException($"No properties for the drive of {path}: {e.Message}");
            }

            switch (driveType)
            {
                case System.IO.DriveType.Fixed:
                    var substPath = SubstHelper.GetLocalDriveMapping(root[0]);
                    return string.IsNullOrEmpty(substPath) ? path : Path.Combine(substPath, path[root.Length..]);
                case System.IO.DriveType.Network:
                    var uncPath = NetworkPathHelper.GetUncPath(root.TrimEnd('\\'));
                    return string.IsNullOrEmpty(uncPath) ? path : Path.Combine(uncPath, path[root.Length..]);
                default:
                    throw new WorkspaceOutOfSupportException($"{path} lies on a drive of type {driveType}");
            }
        }

        private char GetDriveLetter(Workspace workspace)
        {
            var usedLetters = Environment.GetLogicalDrives().Select(drive => char.ToUpperInvariant(drive[0])).ToHashSet();
            if (workspace.DriveLetter != '\0' && (!usedLetters.Contains(workspace.DriveLetter) || workspace.IsMounted))
            {
                return workspace.DriveLetter;
            }

            var workspaces = GetWorkspaces();
            var startLetter = char.ToUpperInvariant(SettingProvider.Instance.GetSetting("WorkspaceStartDriveLetter").GetValue<string>()[0]);
            for (var letter = startLetter; letter <= 'Z'; letter++)
            {
                if (!usedLetters.Contains(letter) && workspaces.All(w => w.DriveLetter != letter))
                {
                    return letter;
                }
            }
            throw new WorkspaceNoAvailableDriveLetterException($"No drive letter from {startLetter}: to Z: is free");
        }

        private void ReportError(WorkspaceException e)
        {
            ErrorCode = e switch
            {
                WorkspaceMountPointException => WorkspaceErrorCode.MountPointWorkspace,
                WorkspaceNoAvailableDriveLetterException => WorkspaceErrorCode.NoAvailableDriveLetter,
                WorkspaceUNCPathException => WorkspaceErrorCode.UNCPath,
                WorkspaceNoPropertiesForParentDriveException => WorkspaceErrorCode.NoPropertiesForParentDrive,
                _ => WorkspaceErrorCode.WorkspaceOutOfSupport
            };
            _logger.Error($"Workspace error {ErrorCode}: {e.Message}");
            WorkspaceError?.Invoke(this, EventArgs.Empty);
        }

        private List<Workspace> Load()
        {
            try
            {
                if (!File.Exists(FilePath)) return [];

                return JsonConvert.DeserializeObject<List<WorkspaceJsonModel>>(File.ReadAllText(FilePath))
                    .Select(Workspace.FromJsonModel)
                    .ToList();
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in {nameof(Load)}. Message: {e.Message}");
                return [];
            }
        }

        private void Save()
        {
            try
            {
                var json = JsonConvert.SerializeObject(GetWorkspaces().Select(workspace => workspace.ToJsonModel()), Formatting.Indented);
                Directory.CreateDirectory(SettingProvider.Instance.AppDataPath);
                File.WriteAllText(FilePath, json);
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in {nameof(Save)}. Message: {e.Message}");
            }
        }

        /// <summary>
        /// A drive coming back makes its workspaces reachable again; their subst drives point at the
        /// folder by path, so they work again as they are.
        /// </summary>
        private void DriveMonitor_DriveAdded(object sender, string driveLetter, string volumeLabel, System.IO.DriveType type, long totalSize, long totalFreeSpace, string serialNumber, string providerName, bool existingDrive)
        {
            foreach (var workspace in GetWorkspaces().Where(workspace => workspace.Path.StartsWith(driveLetter, StringComparison.OrdinalIgnoreCase)))
            {
                workspace.IsReachable = Directory.Exists(workspace.Path);
            }
        }

        private void DriveMonitor_DriveRemoved(object sender, string driveLetter)
        {
            foreach (var workspace in GetWorkspaces().Where(workspace => workspace.IsEnabled && workspace.Path.StartsWith(driveLetter, StringComparison.OrdinalIgnoreCase)))
            {
                workspace.IsReachable = false;
                WorkspaceParentDriveUnmounted?.Invoke(this, new WorkspaceEventArgs(workspace));
            }
        }
    }
}
