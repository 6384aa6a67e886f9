/*
 * Code-behind for a WPF user control with no logic of its own; its XAML supplies everything shown.
 */
using System.Windows.Controls;

namespace Ixveno.Views
{
    /// <summary>
    /// Interaction logic for BinLockingDeactivated.xaml
    /// </summary>
    public partial class BinLockingDeactivated : UserControl
    {
        public BinLockingDeactivated()
        {
            // Builds the visual tree from the paired XAML markup.
            InitializeComponent();
        }        
    }
}
