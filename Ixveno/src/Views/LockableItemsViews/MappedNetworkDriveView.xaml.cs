/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout and contains no other
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixveno.Views.LockableItemsViews
{
    /// <summary>
    /// Interaction logic for MappedNetworkDriveView.xaml
    /// </summary>
    public partial class MappedNetworkDriveView : UserControl
    {
        public MappedNetworkDriveView()
        {
            InitializeComponent();
        }
    }
}
