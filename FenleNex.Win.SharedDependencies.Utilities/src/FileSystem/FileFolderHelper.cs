using System.Diagnostics;
using FenleNex.Win.SharedDependencies.Utilities.Browser;

namespace FenleNex.Win.SharedDependencies.Utilities.FileSystem;

/// <summary>
/// Shows files, folders and URLs to the user through the Windows shell.
/// </summary>
public static class FileFolderHelper
{
    public static bool FileOrFolderExists(string path)
    {
        return File.Exists(path) || Directory.Exists(path);
    }

    public static void ShowUrlInWindowsDefaultBrowser(string url)
    {
        BrowserHelper.OpenInDefaultBrowser(url);
    }

    /// <summary>
    /// Opens the file with the application Windows associates with it.
    /// </summary>
    public static void ShowFileInWindowsDefaultApplication(string path)
    {
        Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
    }

    /// <summary>
    /// Opens a folder or a drive ("M:" or "M:\") in Explorer; a file is shown selected in its
    /// folder.
    /// </summary>
    public static void ShowFileOrFolderInExplorer(string path)
    {
        if (File.Exists(path))
            ShowItemsInNativeFileBrowser(new[] { path });
        else
            Process.Start("explorer.exe", $"\"{(path.EndsWith(':') ? path + "\\" : path)}\"");
    }

    /// <summary>
    /// Opens an Explorer window on each item's folder with the item selected.
    /// </summary>
    public static void ShowItemsInNativeFileBrowser(string[] paths)
    {
        foreach (var path in paths)
            Process.Start("explorer.exe", $"/select,\"{path}\"");
    }
}
