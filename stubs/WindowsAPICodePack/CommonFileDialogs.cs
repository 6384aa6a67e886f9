// Stand-in for the Windows API Code Pack's common file dialogs (not served here): the members
// WpfDialogs calls, handed on to WPF's own OpenFolderDialog, OpenFileDialog and SaveFileDialog.
// See the README, stand-ins.
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    /// <summary>
    /// Picks files, or folders when IsFolderPicker is set.
    /// </summary>
    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }
        /// <summary>
        /// The WPF dialogs list file-system items only.
        /// </summary>
        public bool AllowNonFileSystemItems { get; set; }
        public string InitialDirectory { get; set; }
        public IEnumerable<string> FileNames { get; private set; } = Array.Empty<string>();

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                var folderDialog = new OpenFolderDialog { Multiselect = Multiselect, InitialDirectory = InitialDirectory };
                return Result(folderDialog.ShowDialog(), folderDialog.FolderNames);
            }
            var fileDialog = new OpenFileDialog { Multiselect = Multiselect, InitialDirectory = InitialDirectory };
            return Result(fileDialog.ShowDialog(), fileDialog.FileNames);
        }

        private CommonFileDialogResult Result(bool? shown, string[] names)
        {
            FileNames = shown == true ? names : Array.Empty<string>();
            return shown == true ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }
    }

    /// <summary>
    /// Asks where to save a file.
    /// </summary>
    public class CommonSaveFileDialog(string title)
    {
        public string DefaultFileName { get; set; }
        public string DefaultExtension { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            var dialog = new SaveFileDialog { Title = title, FileName = DefaultFileName, DefaultExt = DefaultExtension, InitialDirectory = InitialDirectory };
            bool shown = dialog.ShowDialog() == true;
            FileName = shown ? dialog.FileName : null;
            return shown ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }
    }
}
