/*
 * The workspace import wizard started by the menu's "Scan for workspaces": it shows the scanning
 * page while the chosen folder is searched for workspaces, then the list of those found, and adds
 * the ones the user selects. Each page's view model subscribes to its message when the page is
 * built, so every message is sent after navigating to its page.
 */
using System.Reflection;
using DriveLocking;
using Ixveno.Helpers;
using Ixveno.Helpers.Messages;
using Ixveno.Pages;
using FenleNex.Win.SharedDependencies.Utilities.Messenger;
using log4net;
using Workspaces;

namespace Ixveno.WorkspaceImportWizard;

public class WorkspaceImport
{
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// A folder holding one of these folders is a workspace: the folders in which Media Composer
    /// keeps its media and its projects at the root of a volume.
    /// </summary>
    private static readonly string[] WorkspaceFolderNames = ["Avid MediaFiles", "Avid Projects", "Avid Shared Projects"];

    private readonly string _folderPath;
    private readonly CancellationTokenSource _scanCancellation = new();

    public List<WorkspaceToImport>? WorkspacesToImport { get; private set; }

    public WorkspaceImport(string folderPath)
    {
        _folderPath = folderPath;
    }

    public async Task StartWizardAsync()
    {
        NavigationProvider.Instance.Navigate(ApplicationPage.WorkspaceImportScanning);
        Messenger.Send(new WorkspaceImportScanningStartedMessage(this));

        await ScanAsync();
        if (_scanCancellation.IsCancellationRequested)
        {
            NavigateBack();
            return;
        }

        NavigationProvider.Instance.Navigate(ApplicationPage.WorkspaceImportList);
        Messenger.Send(new WorkspaceImportScanningFinishedMessage(this));
    }

    /// <summary>
    /// Searches the folder and its subfolders for workspaces; a workspace's own subfolders are not
    /// searched. Folders that cannot be read are skipped.
    /// </summary>
    public Task ScanAsync()
    {
        return Task.Run(() =>
        {
            var found = new List<WorkspaceToImport>();
            var options = new EnumerationOptions { IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint | FileAttributes.System };
            var folders = new Stack<string>([_folderPath]);
            while (folders.Count > 0 && !_scanCancellation.IsCancellationRequested)
            {
                var folder = folders.Pop();
                var subfolders = Directory.EnumerateDirectories(folder, "*", options).ToList();
                if (subfolders.Any(subfolder => WorkspaceFolderNames.Contains(Path.GetFileName(subfolder), StringComparer.OrdinalIgnoreCase)))
                {
                    found.Add(new WorkspaceToImport(folder, WorkspaceToImportType.Directory));
                    continue;
                }
                subfolders.ForEach(folders.Push);
            }
            WorkspacesToImport = found;
            _logger.Info($"{found.Count} workspaces found in {_folderPath}");
        });
    }

    public void CancelScan()
    {
        _scanCancellation.Cancel();
    }

    public void CancelImport()
    {
        NavigateBack();
    }

    public async Task ImportAsync(List<WorkspaceToImport> workspacesToImport)
    {
        NavigationProvider.Instance.Navigate(ApplicationPage.WorkspaceImportAdding);
        try
        {
            await Task.Run(() => workspacesToImport.ForEach(workspace => WorkspaceHelpers.CreateDirectoryWorkspace(workspace.Path)));
            Messenger.Send(new WorkspaceImportAddingFinishedMessage());
        }
        catch (Exception e)
        {
            _logger.Error($"Exception in {nameof(ImportAsync)}. Message: {e.Message}");
            Messenger.Send(new WorkspaceImportErrorMessage());
        }
        NavigateBack();
    }

    private static void NavigateBack()
    {
        NavigationProvider.Instance.Navigate(ItemsProvider.Instance.AnyLockableItems() ? ApplicationPage.BinLockingActivated : ApplicationPage.BinLockingNoVolumes);
    }
}
