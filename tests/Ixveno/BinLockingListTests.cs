using DriveLocking;
using DriveLocking.Interfaces;
using DriveLocking.Items;
using Enabled.EnabledByStorage;
using Enabled.EnabledByUser;
using FenleNex.Win.SharedDependencies.Utilities.Messenger;
using Ixveno.Helpers;
using Ixveno.Tests.Settings;
using Ixveno.ViewModels;
using Ixveno.ViewModels.LockableItemsViewModels;
using Ixveno.ViewModels.LockableItemsViewModels.Interfaces;
using Workspaces;
using DriveInfo = DriveMonitoring.DriveInfo;

namespace Ixveno.Tests.Ixveno;

/// <summary>
/// Temporary folders stand for the volumes' roots and the workspaces' folders, as in the
/// ItemsProvider and WorkspaceManager tests.
/// </summary>
[Collection(TemporaryAppData.Collection)]
public class BinLockingListTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("ixveno-list-").FullName;

    public BinLockingListTests() => ItemsProvider.Instance.Clear();

    public void Dispose()
    {
        foreach (var item in ItemsProvider.Instance.GetItems().OfType<ILockableWorkspace>())
        {
            WorkspaceManager.Instance.Remove(item.Workspace);
        }
        ItemsProvider.Instance.Clear();
        Directory.Delete(_root, true);
    }

    private string Folder(string name) => Directory.CreateDirectory(Path.Combine(_root, name)).FullName;

    private static LockableWorkspaceViewModel Workspace(string path)
    {
        var workspace = WorkspaceManager.Instance.Add(path);
        return new((LockableWorkspace)ItemsProvider.Instance.GetItems().OfType<ILockableWorkspace>().Single(item => item.Workspace == workspace));
    }

    private async Task<SuiteDrive> SuiteVolume(string name)
    {
        await ItemsProvider.Instance.ProcessMountedDrivesAsync([new DriveInfo { Name = Folder(name), VolumeName = "Suite " + name, DriveType = DriveType.Network, IsMounted = true }]);
        return ItemsProvider.Instance.GetItems().OfType<SuiteDrive>().Single();
    }

    [Fact]
    public async Task SearchShowAndSortDecideWhatTheListShowsAndInWhichOrder()
    {
        var suite = new SuiteDriveViewModel(await SuiteVolume("Studio"));
        var lucid = new LucidLinkFilespaceViewModel(new LucidLinkFilespace(Folder("lucid"), "LucidLink Archive"));
        var gamma = Workspace(Folder("Gamma"));
        var group = new WorkspaceGroupViewModel("Cutting", [Workspace(Folder("Delta")), Workspace(Folder("Alpha"))]);
        List<IMainListItemViewModel> items = [suite, lucid, gamma, group];
        bool[] Visible() => [suite.IsVisible, lucid.IsVisible, gamma.IsVisible, group.IsVisible, .. group.Workspaces.Select(workspace => workspace.IsVisible)];

        BinLockingActivatedViewModel.ArrangeItems(items, "studio", ShowFilter.All, SortOrder.None);
        Assert.Equal([true, false, false, false, false, false], Visible());

        // A group's name shows all its workspaces, a workspace's name only that one.
        BinLockingActivatedViewModel.ArrangeItems(items, "CUT", ShowFilter.All, SortOrder.None);
        Assert.Equal([false, false, false, true, true, true], Visible());
        BinLockingActivatedViewModel.ArrangeItems(items, " delta ", ShowFilter.All, SortOrder.None);
        Assert.Equal([false, false, false, true, false, true], Visible());

        BinLockingActivatedViewModel.ArrangeItems(items, "", ShowFilter.Volumes, SortOrder.None);
        Assert.Equal([true, true, false, false, false, false], Visible());
        BinLockingActivatedViewModel.ArrangeItems(items, "", ShowFilter.Workspaces, SortOrder.None);
        Assert.Equal([false, false, true, true, true, true], Visible());

        Assert.Equal([group, gamma, lucid, suite], BinLockingActivatedViewModel.ArrangeItems(items, "", ShowFilter.All, SortOrder.Ascending));
        Assert.Equal([suite, lucid, gamma, group], BinLockingActivatedViewModel.ArrangeItems(items, "", ShowFilter.All, SortOrder.Descending));
        Assert.Equal(items, BinLockingActivatedViewModel.ArrangeItems(items, "", ShowFilter.All, SortOrder.None));
        Assert.All(Visible(), Assert.True);
    }

    [Fact]
    public async Task VolumeIsTurnedOffForThisUserInTheSettingsAndForEveryoneInItsFile()
    {
        var volume = await SuiteVolume("Nexis");
        var viewModel = new SuiteDriveViewModel(volume);

        viewModel.IgnoreVolumeForUserClick!.Execute(null);
        Assert.True(EnabledByUserProvider.GetVolumeSettings(volume.Path).Ignore);
        Assert.False(viewModel.IsEnabled);

        viewModel.UnignoreVolumeForUserClick!.Execute(null);
        Assert.False(EnabledByUserProvider.GetVolumeSettings(volume.Path).Ignore);

        viewModel.IgnoreVolumeForStorageClick!.Execute(null);
        Assert.True(EnabledByStorageProvider.GetEnabledByStorageModel(volume.DriveLetter).Ignore);
        Assert.False(viewModel.IsEnabled);

        // This user turns it back on over the volume's file, which stays as it is.
        viewModel.UnignoreVolumeForUserClick!.Execute(null);
        Assert.True(EnabledByUserProvider.GetVolumeSettings(volume.Path).OverwriteEnabledByStorage);
        Assert.True(viewModel.IsEnabled);
        Assert.True(EnabledByStorageProvider.GetEnabledByStorageModel(volume.DriveLetter).Ignore);

        viewModel.UnignoreVolumeForStorageClick!.Execute(null);
        Assert.False(EnabledByStorageProvider.GetEnabledByStorageModel(volume.DriveLetter).Ignore);
    }

    [Fact]
    public async Task WorkspaceIsSharedAndTurnedOffForEveryoneInTheFileOfItsVolume()
    {
        var volume = await SuiteVolume("Shared");
        var viewModel = Workspace(Directory.CreateDirectory(Path.Combine(volume.DriveLetter, "Projects")).FullName);
        bool? StoredDisabled() => EnabledByStorageProvider.GetEnabledByStorageModel(volume.DriveLetter).Workspaces.SingleOrDefault()?.Disabled;
        Assert.True(viewModel.CanBePromotedToDefinedByStorage);

        viewModel.ShareWorkspaceClick!.Execute(null);
        Assert.False(StoredDisabled());
        Assert.True(viewModel.IsDefinedByStorage);
        Assert.True(viewModel.IsMenuItemDisableForEveryoneVisible);

        viewModel.DisableWorkspaceForEveryoneClick!.Execute(null);
        Assert.True(StoredDisabled());
        Assert.False(viewModel.IsEnabledForEveryone);
        Assert.True(viewModel.IsMenuItemEnableForEveryoneVisible);

        viewModel.UnshareWorkspaceClick!.Execute(null);
        Assert.Null(StoredDisabled());
        Assert.False(viewModel.IsDefinedByStorage);
    }

    [Fact]
    public async Task GroupIsCreatedRenamedAndRemovedOnItsWorkspaces()
    {
        var alpha = WorkspaceManager.Instance.Add(Folder("Alpha"));
        var beta = WorkspaceManager.Instance.Add(Folder("Beta"));
        var gamma = WorkspaceManager.Instance.Add(Folder("Gamma"));
        ItemsProvider.Instance.SetWorkspaceGroup(gamma, "Sound");

        var create = new CreateWorkspaceGroupViewModel();
        Messenger.Send(new CreateWorkspaceGroupMessage(alpha));
        create.WorkspaceGroupName = "Cutting";
        create.CreateGroup();
        Messenger.Send(new CreateWorkspaceGroupMessage(beta));
        create.CreateGroup();
        Assert.Equal(["Cutting", "Cutting", "Sound"], new[] { alpha.Group, beta.Group, gamma.Group });

        var rename = new RenameWorkspaceGroupViewModel();
        Messenger.Send(new RenameWorkspaceGroupMessage("Cutting"));
        Assert.False(rename.IsSaveEnabled);
        rename.WorkspaceGroupName = "Grading";
        Assert.True(rename.IsSaveEnabled);
        await rename.RenameGroupAsync();
        Assert.Equal(["Grading", "Grading", "Sound"], new[] { alpha.Group, beta.Group, gamma.Group });

        var remove = new RemoveWorkspaceGroupViewModel();
        Messenger.Send(new RemoveWorkspaceGroupMessage("Grading"));
        Assert.Equal("Grading", remove.GroupName);
        await remove.RemoveGroupAsync();
        Assert.Equal(["", "", "Sound"], new[] { alpha.Group, beta.Group, gamma.Group });
    }
}
