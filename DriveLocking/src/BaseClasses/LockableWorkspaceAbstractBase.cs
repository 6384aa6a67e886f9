/*
 * A workspace in the items list: its drive is the workspace's letter in the "M:\" form, which is
 * also the Path the locking engine asks about, and its label is the folder's name. Changes of the
 * workspace's letter or folder are passed on as changes of these.
 */
using DriveLocking.Interfaces;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Workspaces.Interfaces;

namespace DriveLocking.BaseClasses
{
    public abstract class LockableWorkspaceAbstractBase : ILockableWorkspace
    {
        protected LockableWorkspaceAbstractBase(IWorkspace workspace)
        {
            Workspace = workspace;
            workspace.PropertyChanged += Workspace_PropertyChanged;
        }

        public IWorkspace Workspace { get; set; }
        public bool IsAllowed { get; private set; }
        public string DriveLetter => Workspace.DriveLetter == '\0' ? string.Empty : $"{Workspace.DriveLetter}:\\";
        public string Label => System.IO.Path.GetFileName(Workspace.Path.TrimEnd('\\'));
        public string Path => DriveLetter;

        public void SetAllowed(bool isAllowed)
        {
            IsAllowed = isAllowed;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Workspace_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IWorkspace.DriveLetter))
            {
                OnPropertyChanged(nameof(DriveLetter));
                OnPropertyChanged(nameof(Path));
            }
            else if (e.PropertyName == nameof(IWorkspace.Path))
            {
                OnPropertyChanged(nameof(Label));
            }
        }
    }
}
