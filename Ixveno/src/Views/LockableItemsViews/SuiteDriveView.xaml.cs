/*
 * Code-behind for a WPF user control that only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixveno.Views.LockableItemsViews
{
    /// <summary>
    /// Interaction logic for SuiteDriveView.xaml
    /// </summary>
    public partial class SuiteDriveView : UserControl
    {
        public SuiteDriveView()
        {
            InitializeComponent();
        }
    }
}
