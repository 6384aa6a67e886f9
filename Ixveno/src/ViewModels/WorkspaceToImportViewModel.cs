/*
 * Wraps one found workspace for the import list, exposing its path, a folder-style display name,
 * whether its type is SanFusion, and a selection flag that starts true.
 */
using Workspaces;

namespace Ixveno.ViewModels
{
    public class WorkspaceToImportViewModel : ViewModelBase
    {
        private bool _isSelected;

        public WorkspaceToImport WorkspaceToImport { get; private set; }

        public string DisplayName
        {
            get
            {
                // Trailing backslashes are trimmed first, because GetFileName of a path ending in
                // one returns an empty string; a path ending in "Projects\Show\" yields "Show".
                return System.IO.Path.GetFileName(WorkspaceToImport.Path.TrimEnd('\\'));
            }
        }

        public string Path
        {
            get
            {
                return WorkspaceToImport.Path;
            }
        }

        public bool IsSanFusion
        {
            get
            {
                return WorkspaceToImport.Type == WorkspaceToImportType.SanFusion;
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Raises the notification only on a real change. The initial true set in the
                // constructor fires before the list attaches its handler, so the list does not see
                // it.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public WorkspaceToImportViewModel(WorkspaceToImport workspaceToImport)
        {
            WorkspaceToImport = workspaceToImport;

            // Selected as default
            IsSelected = true;
        }
    }
}
