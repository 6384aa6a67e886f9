/*
 * Static helpers that run common open and save file dialogs on a given dispatcher and filter the
 * chosen paths, plus a license-dependent choice of update screen. The dialog actions run through
 * Dispatcher.Invoke, which waits for them to finish, so the results captured by the closures are
 * ready when each method returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using Microsoft.WindowsAPICodePack.Dialogs;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;

namespace Ixveno.Dialogs;

public class WpfDialogs
{
    public static string[] SelectItemsDialog(bool folderBrowser, string rootPath, bool multiSelect, Dispatcher dispatcher)
    {
        CommonOpenFileDialog dialog = new CommonOpenFileDialog();

        dialog.IsFolderPicker = folderBrowser;
        dialog.Multiselect = multiSelect;
        dialog.AllowNonFileSystemItems = false;
        // The starting directory is applied only when the path exists; otherwise the dialog's own
        // default is used.
        if (FileFolderHelper.FileOrFolderExists(rootPath))
            dialog.InitialDirectory = rootPath;

        List<string> existingItems = new List<string>();

        Action dialogAction = () =>
        {
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // Only picks that exist as the requested kind are kept, so cancelling or an
                // unmatched choice yields an empty array, never null.
                foreach (var item in dialog.FileNames)
                {
                    if (folderBrowser)
                    {
                        if (Directory.Exists(item))
                            existingItems.Add(item);
                    }
                    else
                    {
                        if (File.Exists(item))
                            existingItems.Add(item);
                    }
                }
            }
        };

        dispatcher.Invoke(DispatcherPriority.Normal, dialogAction);
        return existingItems.ToArray();
    }

    public static string SaveFileDialog(string title, string rootPath, Dispatcher dispatcher, string defaultFileName = null)
    {
        CommonSaveFileDialog dialog = new CommonSaveFileDialog(title);

        dialog.DefaultFileName = defaultFileName;

        // Any exception while deriving the extension leaves DefaultExtension unset rather than
        // failing the dialog.
        try
        {
            dialog.DefaultExtension = Path.GetExtension(defaultFileName);
        }
        catch { }

        if (FileFolderHelper.FileOrFolderExists(rootPath))
            dialog.InitialDirectory = rootPath;

        Action dialogAction = () =>
        {
            // The parameter is reused to carry the chosen path out of the closure, and cancelling
            // sets it to null.
            defaultFileName = dialog.ShowDialog() == CommonFileDialogResult.Ok ?
                dialog.FileName :
                null;
        };

        dispatcher.Invoke(DispatcherPriority.Normal, dialogAction);

        try
        {
            // A null path, or one whose folder does not exist, returns null. A file chosen in an
            // existing folder is returned as is.
            return Directory.Exists(Path.GetDirectoryName(defaultFileName)) ? defaultFileName : null;
        }
        catch
        {
            return null;
        }
    }

    public static void ShowUpdateDialog()
    {
        // Only trial licenses reach the paid-update check. All other license states, and trials
        // that don't match it, open the update dialog with false.
        if (LicenseController.Instance.LicenseInformation.LicenseState.In(FenleNex.Win.SharedDependencies.LicenseController.License.Types.LicenseState.InTrial))
        {
            if (LicenseController.Instance.LicenseInformation.PaidUpdatesState == FenleNex.Win.SharedDependencies.LicenseController.License.Types.PaidUpdatesState.Disabled &&
                    Settings.SettingProvider.Instance.UpdatesAvailable) //users with disabled paid updates get paid update upsell view instead of update dialog
                Helpers.NavigationProvider.Instance.NavigatePopup(Pages.ApplicationPage.PaidUpdate);
            else
                FenleNex.Win.SharedDependencies.UpdateController.UpdateController.Instance.OpenUpdateDialog(false);
        }
        else
            FenleNex.Win.SharedDependencies.UpdateController.UpdateController.Instance.OpenUpdateDialog(false);
    }
}
