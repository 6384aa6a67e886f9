/*
 * Presents a workspace-backed volume with commands to remove, disable, enable and open it in
 * Explorer. Each workspace operation runs through WorkspaceManager on a thread-pool task. Change
 * events from the workspace and from the volume are relayed as notifications for the dependent
 * display properties. A timed IsBusy flag is raised for one second on creation and again whenever
 * enabling starts.
 */
using CommunityToolkit.Mvvm.Input;
using DriveLocking;
using Ixveno.Helpers;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using FenleNex.Win.SharedDependencies.Utilities.UserInterface;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Workspaces;

namespace Ixveno.ViewModels
{
    public class WorkspaceLockableVolumeViewModel : LockableVolumeViewModelBase
    {
        private bool m_IsBusy;
        public ICommand RemoveWorkspaceClick { get; set; }
        public ICommand DisableWorkspaceClick { get; set; }
        public ICommand EnableWorkspaceClick { get; set; }
        public ICommand OpenWorkspaceInExplorerClick { get; set; }
        public bool IsEnabled
        {
            get
            {
                return Volume.Workspace.IsEnabled;
            }
        }
        /// <summary>
        /// A new brush is created on each read: gray when the workspace is disabled, lime when it
        /// is enabled.
        /// </summary>
        public SolidColorBrush Status
        {
            get
            {
                if (IsEnabled != true)
                {
                    return new(Colors.Gray);
                }
                return new(Colors.Lime);
            }
        }
        public bool IsReachable
        {
            get
            {
                return Volume.Workspace.IsReachable;
            }
        }
        public string DisplayName
        {
            get
            {
                // Example: label "Work" on drive "W:\" gives "Work (W:)" when enabled and "Work "
                // with a trailing space when disabled.
                return TruncateWithEllipsis(Volume.Label, 20) + " " + (IsEnabled ? "(" + Volume.DriveLetter.TrimEnd('\\') + ")" : string.Empty);
            }
        }
        public string EnableMenuItemDisplayName
        {
            get
            {
                if (IsReachable != true)
                {
                    return Localization.Localized.WorkspaceMenuItemEnableUnreachable;
                }
                return Localization.Localized.WorkspaceMenuItemEnable;
            }
        }
        public bool IsBusy
        {
            get { return m_IsBusy; }
            set
            {
                if (m_IsBusy != value)
                {
                    m_IsBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }
        /// <summary>
        /// Hides the base property; the cast relies on base.Volume holding a
        /// WorkspaceLockableVolume, as set by this constructor.
        /// </summary>
        public new WorkspaceLockableVolume Volume
        {
            get { return (WorkspaceLockableVolume)base.Volume; }
        }
        public WorkspaceLockableVolumeViewModel(WorkspaceLockableVolume volume) : base(volume)
        {
            RemoveWorkspaceClick = new RelayCommand(RemoveWorkspace);
            DisableWorkspaceClick = new RelayCommand(DisableWorkspace);
            EnableWorkspaceClick = new RelayCommand(EnableWorkspace);
            OpenWorkspaceInExplorerClick = new RelayCommand(OpenWorkspaceInExplorer);

            (Volume.Workspace as INotifyPropertyChanged)!.PropertyChanged += Workspace_PropertyChanged; ;
            (Volume as INotifyPropertyChanged)!.PropertyChanged += Volume_PropertyChanged;

            AnimateFakeProgress(1000);
        }

        /// <summary>
        /// IsBusy is set from a thread-pool thread, so its change notification is raised off the UI
        /// thread. With overlapping calls, the first to finish clears IsBusy while the other is
        /// still waiting.
        /// </summary>
        private void AnimateFakeProgress(int timer)
        {
            Task.Run(async () =>
            {
                IsBusy = true;
                await Task.Delay(timer);
                IsBusy = false;
            });
        }

        private void Volume_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DriveLetter" || e.PropertyName == "Label")
            {
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Re-announces only the view-model properties derived from the changed workspace field;
        /// other workspace changes are ignored.
        /// </summary>
        private void Workspace_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEnabled")
            {
                OnPropertyChanged("IsEnabled");
                OnPropertyChanged("DisplayName");
                OnPropertyChanged("Status");
            }
            else if (e.PropertyName == "IsReachable")
            {
                OnPropertyChanged("IsReachable");
                OnPropertyChanged("EnableMenuItemDisplayName");
            }
        }

        private async void RemoveWorkspace()
        {
            // Runs on the thread pool so the manager call does not block the UI thread.
            await Task.Run(() =>
            {
                WorkspaceManager.Instance.Remove(Volume.Workspace);
            });          
        }
        private async void DisableWorkspace()
        {
            await Task.Run(() =>
            {
                WorkspaceManager.Instance.Disable(Volume.Workspace);
            });           
        }
        private async void EnableWorkspace()
        {
            // The busy animation runs for a fixed second alongside the enable call and does not
            // wait for that call to finish.
            AnimateFakeProgress(1000);
            await Task.Run(() =>
            {
                WorkspaceManager.Instance.Enable(Volume.Workspace);
            });          
        }
        private async void OpenWorkspaceInExplorer()
        {
            await Task.Run(() =>
            {
                // When the drive-letter path no longer exists, the workspace is disabled instead
                // of being opened.
                if (Directory.Exists(Volume.DriveLetter))
                {
                    FileFolderHelper.ShowFileOrFolderInExplorer(Volume.DriveLetter);
                }
                else
                {
                    WorkspaceManager.Instance.Disable(Volume.Workspace);
                }
            });           
        }
    }
}
