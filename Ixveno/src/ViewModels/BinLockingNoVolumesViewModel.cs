/*
 * Drives the screen shown while nothing can be locked. It watches the shared items provider and
 * goes to the activated locking page as soon as any lockable item appears. Its workspace command
 * asks for a folder, builds a directory workspace off the UI thread and then announces it through
 * the messenger.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using DriveLocking;
using Localization;
using Ixveno.Dialogs;
using Ixveno.Helpers;
using Ixveno.Pages;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.Utilities.Messenger;

namespace Ixveno.ViewModels
{
    public class BinLockingNoVolumesViewModel : ViewModelBase
    {
        public ICommand CreateWorkspaceClick { get; set; }

        /// <summary>
        /// True when the Pro flag is set or the licence state is ProActive or ProTrial. It is read
        /// from the controller each time the binding asks.
        /// </summary>
        public bool WorkspacesAllowed => LicenseController.Instance.LicenseInformation.Pro ||
                                              CollectionHelper.In(LicenseController.Instance.LicenseInformation.LicenseState,
                    [
                        LicenseState.ProActive,
                        LicenseState.ProTrial
                    ]);

        public string CreateWorkspaceDisplayName => "+ " + Localized.WorkspaceCreate;

        public BinLockingNoVolumesViewModel()
        {
            // The handler is attached to a singleton and is not detached in this class.
            ItemsProvider.Instance.ItemsChanged += ItemsProvider_ItemsChanged;

            CreateWorkspaceClick = new RelayCommand(CreateWorkspace);
        }

        private void ItemsProvider_ItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Items change on the drive monitor's and the workspaces' threads; pages are made on the UI thread.
            if (ItemsProvider.Instance.AnyLockableItems())
            {
                // BeginInvoke queues the navigation without blocking the thread that raised the
                // event.
                Application.Current?.Dispatcher.BeginInvoke(() => NavigationProvider.Instance.Navigate(ApplicationPage.BinLockingActivated));
            }
        }

        private async void CreateWorkspace()
        {
            // Only the first selected path is used. An empty result, as from a cancelled dialog,
            // does nothing.
            string[] dir = WpfDialogs.SelectItemsDialog(true, Environment.GetFolderPath(Environment.SpecialFolder.Desktop), false, Application.Current?.Dispatcher);
            if(dir.Length > 0)
            {
                string path = dir[0];
                // The workspace is built on a thread-pool thread. The message is sent only after
                // that finishes, back on the calling context.
                await Task.Run(() => WorkspaceHelpers.CreateDirectoryWorkspace(path));
                Messenger.Send(new WorkspaceCreatedMessage());
            }
        }
    }
}
