using FenleNex.Win.SharedDependencies.Utilities.Messenger;
using Ixveno.Helpers;
using Ixveno.ViewModels;
using Ixveno.WorkspaceImportWizard;
using Workspaces;

namespace Ixveno.Tests.Ixveno;

public class WorkspaceImportTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("ixveno-import-").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    private string Folder(params string[] names) => Directory.CreateDirectory(Path.Combine([_root, .. names])).FullName;

    [Fact]
    public async Task ScanFindsTheFoldersHoldingMediaOrProjectsButNotInsideAWorkspace()
    {
        Folder("Alpha", "Avid MediaFiles", "MXF");
        Folder("Alpha", "Reels", "Avid Projects");
        Folder("Studio", "Beta", "Avid Shared Projects");
        Folder("Studio", "Notes");
        var import = new WorkspaceImport(_root);

        await import.ScanAsync();

        Assert.Equal([Path.Combine(_root, "Alpha"), Path.Combine(_root, "Studio", "Beta")], import.WorkspacesToImport!.Select(workspace => workspace.Path).Order());
        Assert.All(import.WorkspacesToImport!, workspace => Assert.Equal(WorkspaceToImportType.Directory, workspace.Type));
    }

    [Fact]
    public async Task CancelledScanStopsWithWhatItFound()
    {
        Folder("Alpha", "Avid MediaFiles");
        var import = new WorkspaceImport(_root);

        import.CancelScan();
        await import.ScanAsync();

        Assert.Empty(import.WorkspacesToImport!);
    }

    [Fact]
    public async Task FinishedScanPutsItsWorkspacesInTheBoundList()
    {
        Folder("Alpha", "Avid Projects");
        var import = new WorkspaceImport(_root);
        await import.ScanAsync();
        var list = new WorkspaceImportListViewModel();
        var changed = new List<string?>();
        list.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        Messenger.Send(new WorkspaceImportScanningFinishedMessage(import));

        Assert.Contains(nameof(WorkspaceImportListViewModel.WorkspacesToImport), changed);
        Assert.Contains(nameof(WorkspaceImportListViewModel.AnyWorkspacesFound), changed);
        Assert.Equal(["Alpha"], list.WorkspacesToImport.Select(workspace => workspace.DisplayName));
        list.Dispose();
    }
}
