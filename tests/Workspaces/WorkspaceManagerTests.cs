using Ixveno.Tests.Settings;
using Newtonsoft.Json.Linq;
using Settings;
using Workspaces;
using Workspaces.Interfaces;

namespace Ixveno.Tests.Workspaces;

/// <summary>
/// Temporary folders stand for the workspaces' folders. Mounting them as drives (subst) and their
/// labels are Windows calls, verified by reading; the drive letter they get is tested.
/// </summary>
[Collection(TemporaryAppData.Collection)]
public class WorkspaceManagerTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("ixveno-workspaces-").FullName;
    private readonly List<IWorkspace> _added = [];
    private readonly List<IWorkspace> _removed = [];
    private int _errors;

    public WorkspaceManagerTests()
    {
        WorkspaceManager.Instance.WorkspaceAdded += OnAdded;
        WorkspaceManager.Instance.WorkspaceRemoved += OnRemoved;
        WorkspaceManager.Instance.WorkspaceError += OnError;
    }

    public void Dispose()
    {
        foreach (var workspace in _added.Except(_removed))
        {
            WorkspaceManager.Instance.Remove(workspace);
        }
        WorkspaceManager.Instance.WorkspaceAdded -= OnAdded;
        WorkspaceManager.Instance.WorkspaceRemoved -= OnRemoved;
        WorkspaceManager.Instance.WorkspaceError -= OnError;
        SettingProvider.Instance.GetSetting("WorkspaceStartDriveLetter").DeleteValue();
        Directory.Delete(_root, true);
    }

    private void OnAdded(object sender, WorkspaceEventArgs e) => _added.Add(e.Workspace);
    private void OnRemoved(object sender, WorkspaceEventArgs e) => _removed.Add(e.Workspace);
    private void OnError(object sender, EventArgs e) => _errors++;

    private static string FilePath => Path.Combine(SettingProvider.Instance.AppDataPath, "Workspaces.json");

    private string Folder(string name) => Directory.CreateDirectory(Path.Combine(_root, name)).FullName;

    private static JObject Saved(IWorkspace workspace) =>
        JArray.Parse(File.ReadAllText(FilePath)).Cast<JObject>().SingleOrDefault(entry => (string)entry["Path"] == workspace.Path);

    [Fact]
    public void FolderBecomesAWorkspaceOnTheFirstFreeLetterAndIsSaved()
    {
        var workspace = WorkspaceManager.Instance.Add(Folder("Alpha"));

        Assert.Same(workspace, Assert.Single(_added));
        Assert.True(workspace.IsEnabled);
        Assert.True(workspace.IsReachable);
        Assert.Equal('M', workspace.DriveLetter);
        Assert.True(WorkspaceManager.Instance.IsWorkspace(@"m:\"));
        Assert.True((bool)Saved(workspace)["IsEnabled"]);
        Assert.Equal("M", (string)Saved(workspace)["DriveLetter"]);
        Assert.Same(workspace, WorkspaceManager.Instance.Add(Folder("Alpha")));
        Assert.Single(_added);
    }

    [Fact]
    public void DisableEnableGroupAndRemoveAreSaved()
    {
        var workspace = WorkspaceManager.Instance.Add(Folder("Beta"));

        WorkspaceManager.Instance.Disable(workspace);
        Assert.False((bool)Saved(workspace)["IsEnabled"]);
        Assert.True(WorkspaceManager.Instance.IsWorkspace($"{workspace.DriveLetter}:"));

        WorkspaceManager.Instance.Enable(workspace);
        Assert.True((bool)Saved(workspace)["IsEnabled"]);

        WorkspaceManager.Instance.SetGroup(workspace, "Cutting");
        Assert.Equal("Cutting", (string)Saved(workspace)["Group"]);

        WorkspaceManager.Instance.Remove(workspace);
        Assert.Same(workspace, Assert.Single(_removed));
        Assert.Null(Saved(workspace));
        Assert.False(WorkspaceManager.Instance.IsWorkspace($"{workspace.DriveLetter}:"));
    }

    [Fact]
    public async Task SavedWorkspacesAreMountedAndAnnouncedByAddAll()
    {
        var alpha = WorkspaceManager.Instance.Add(Folder("Alpha"));
        var beta = WorkspaceManager.Instance.Add(Path.Combine(_root, "Missing"));
        var manager = (WorkspaceManager)Activator.CreateInstance(typeof(WorkspaceManager), nonPublic: true)!;
        var announced = new List<IWorkspace>();
        manager.WorkspaceAdded += (_, e) => announced.Add(e.Workspace);

        await manager.AddAllAsync();

        Assert.Equal(new[] { alpha.Path, beta.Path }, announced.Select(workspace => workspace.Path));
        Assert.True(announced[0].IsEnabled && announced[0].IsReachable);
        Assert.Equal(alpha.DriveLetter, announced[0].DriveLetter);
        Assert.False(announced[1].IsEnabled || announced[1].IsReachable);
    }

    [Fact]
    public void FolderThatCannotBeAWorkspaceRaisesItsError()
    {
        Assert.Null(WorkspaceManager.Instance.Add(@"\\server\share\Projects"));
        Assert.Equal(WorkspaceErrorCode.UNCPath, WorkspaceManager.Instance.ErrorCode);
        Assert.Equal(1, _errors);

        SettingProvider.Instance.GetSetting("WorkspaceStartDriveLetter").SetValue("Z");
        Assert.Equal('Z', WorkspaceManager.Instance.Add(Folder("First")).DriveLetter);
        Assert.False(WorkspaceManager.Instance.Add(Folder("Second")).IsEnabled);
        Assert.Equal(WorkspaceErrorCode.NoAvailableDriveLetter, WorkspaceManager.Instance.ErrorCode);
        Assert.Equal(2, _errors);
    }
}
