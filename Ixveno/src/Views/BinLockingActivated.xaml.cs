using System.Windows;
using System.Windows.Controls;
using Ixveno.ViewModels.LockableItemsViewModels.Interfaces;

namespace Ixveno.Views
{
    public partial class BinLockingActivated : UserControl
    {
        public BinLockingActivated()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A click on one of the group names under "Move to Group" moves the workspace there.
        /// </summary>
        private void MoveToGroup_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is MenuItem { DataContext: string group } && sender is MenuItem { DataContext: ILockableWorkspaceViewModel workspace })
            {
                workspace.SetWorkspaceGroupClick?.Execute(group);
            }
        }
    }
}
