using DriveLocking;
using DriveLocking.Interfaces;
using DriveLocking.Items;
using Enabled.EnabledByStorage;
using Enabled.Json;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using Ixveno.Tests.Settings;
using Service.Interfaces;
using Settings;
using Workspaces;
using DriveInfo = DriveMonitoring.DriveInfo;

namespace Ixveno.Tests.DriveLocking;

/// <summary>
/// Temporary folders stand for the volumes' roots, handed in as the drive list of a scan.
/// </summary>
[Collection(TemporaryAppData.Collection)]
public class ItemsProviderTests : IDisposable
{
    private static LicenseInformation License => FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController.Instance.LicenseInformation;

    private readonly string _root = Directory.CreateTempSubdirectory("ixveno-volumes-").FullName;

    public ItemsProviderTests() => ItemsProvider.Instance.Clear();

    public void Dispose()
    {
        foreach (var item in ItemsProvider.Instance.GetItems().OfType<ILockableWorkspace>())
        {
            WorkspaceManager.Instance.Remove(item.Workspace);
        }
        ItemsProvider.Instance.Clear();
        License.Pro = false;
        SettingProvider.Instance.GetSetting("AlternativeLoadEnabled").SetValue(false);
        Directory.Delete(_root, true);
    }

    private string Volume(string name) => Directory.CreateDirectory(Path.Combine(_root, name)).FullName;

    private static DriveInfo Drive(string name, string label, DriveType type) => new() { Name = name, VolumeName = label, DriveType = type, IsMounted = true };

    private static Task Scan(params DriveInfo[] drives) => ItemsProvider.Instance.ProcessMountedDrivesAsync(drives.ToList());

    [Fact]
    public async Task MountedDrivesBecomeItemsByLabelAndType()
    {
        await Scan(
            Drive("Q:", "Local Disk", DriveType.Fixed),
            Drive(Volume("share"), "", DriveType.Network),
            Drive(Volume("suite"), "Suite Studio", DriveType.Fixed),
            Drive(Volume("lucid"), "LucidLink Filespace", DriveType.Fixed),
            Drive("R:", "DVD", DriveType.CDRom),
            Drive(@"Q:\", "Local Disk", DriveType.Fixed));

        var items = ItemsProvider.Instance.GetItems();
        Assert.Equal(new[] { typeof(NonLockableFixedDrive), typeof(LockableMappedNetworkDrive), typeof(SuiteDrive), typeof(LucidLinkFilespace) }, items.Select(item => item.GetType()));
        Assert.Equal(@"Q:\", items[0].DriveLetter);
        Assert.True(((SuiteDrive)items[2]).IsAllowed);
        // No LucidLink client answers here, so the filespace is not allowed.
        Assert.False(((LucidLinkFilespace)items[3]).IsAllowed);
        Assert.True(ItemsProvider.Instance.AnyLockableItems());
    }

    [Fact]
    public async Task EngineGetsEachPathAnsweredByTheRules()
    {
        SettingProvider.Instance.GetSetting("AlternativeLoadEnabled").SetValue(true);
        Assert.Equal(LockingResult.SUCCESS, LockingManager.Instance.StartLocking());
        var isLockingSupported = PLDRLManager.Callback!;
        var suitePath = Volume("suite");
        await Scan(Drive(suitePath, "Suite", DriveType.Fixed), Drive(Volume("share"), "", DriveType.Network));
        var suite = (SuiteDrive)ItemsProvider.Instance.GetItems()[0];

        Assert.False(isLockingSupported(0, Volume("unknown")));
        Assert.True(isLockingSupported(0, suitePath));
        suite.EnabledByStorage.Ignore = true;
        Assert.False(isLockingSupported(0, suitePath));
        suite.EnabledByUserVolume.OverwriteEnabledByStorage = true;
        Assert.True(isLockingSupported(0, suitePath));
        suite.EnabledByUserVolume.Ignore = true;
        Assert.False(isLockingSupported(0, suitePath));
        // A mapped drive's Path is built from its UNC path, which is empty here.
        Assert.True(isLockingSupported(0, @"\"));

        var workspace = WorkspaceManager.Instance.Add(Volume("workspace"));
        var workspacePath = ItemsProvider.Instance.GetItems().OfType<ILockableWorkspace>().Single().Path;
        Assert.True(isLockingSupported(0, workspacePath));
        WorkspaceManager.Instance.Disable(workspace);
        Assert.False(isLockingSupported(0, workspacePath));

        var lucidPath = Volume("lucid");
        await Scan(Drive(lucidPath, "LucidLink", DriveType.Fixed));
        Assert.False(isLockingSupported(0, lucidPath));
    }

    [Fact]
    public async Task SharedWorkspaceIsKeptInTheVolumesStorageFile()
    {
        var volume = Volume("nexis");
        await Scan(Drive(volume, "", DriveType.Fixed));
        var workspace = WorkspaceManager.Instance.Add(Volume(Path.Combine("nexis", "Projects")));
        EnabledByStorageWorkspaceModel Stored() => EnabledByStorageProvider.GetEnabledByStorageModel(volume).Workspaces.SingleOrDefault();

        ItemsProvider.Instance.AddEnabledByStorageWorkspaceModel(workspace, false);
        Assert.True(workspace.IsDefinedByStorage);
        Assert.False(Stored().Disabled);

        ItemsProvider.Instance.SetEnabledByStorageWorkspaceModelDisabledState(workspace, true);
        Assert.True(Stored().Disabled);
        Assert.False(workspace.IsEnabledForEveryone);

        ItemsProvider.Instance.SetWorkspaceGroup(workspace, "Cutting");
        Assert.Equal("Cutting", Stored().Group);
        Assert.Equal("Cutting", workspace.Group);

        ItemsProvider.Instance.RemoveEnabledByStorageWorkspaceModel(workspace);
        Assert.Null(Stored());
        Assert.False(workspace.IsDefinedByStorage);
    }

    [Fact]
    public async Task WorkspacesTheVolumeDefinesAreHandedOnWithTheProFeatures()
    {
        var volume = Volume("shared");
        Volume(Path.Combine("shared", "Projects", "Alpha"));
        EnabledByStorageProvider.GetEnabledByStorageModel(volume).Workspaces.Add(new EnabledByStorageWorkspaceModel("Projects/Alpha", null, "Cutting", false));
        License.Pro = true;

        await Scan(Drive(volume, "", DriveType.Network));

        var workspace = Assert.Single(ItemsProvider.Instance.GetItems().OfType<ILockableWorkspace>()).Workspace;
        Assert.True(workspace.IsDefinedByStorage);
        Assert.True(workspace.IsEnabled);
        Assert.Equal("Cutting", workspace.Group);
    }
}
