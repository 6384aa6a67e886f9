/*
 * Code-behind for a WPF user control; the constructor only loads the XAML layout and nothing else
 * happens here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixveno.Views.LockableItemsViews
{
    /// <summary>
    /// Interaction logic for WorkspaceGroupView.xaml
    /// </summary>
    public partial class WorkspaceGroupView : UserControl
    {
        public WorkspaceGroupView()
        {
            InitializeComponent();
        }
    }
}
