/*
 * Code-behind for a WPF user control whose whole content is defined in XAML.
 */
using System.Windows.Controls;

namespace Ixveno.Views
{
    /// <summary>
    /// Interaction logic for UpgradeIxveno.xaml
    /// </summary>
    public partial class UpgradeIxveno : UserControl
    {
        public UpgradeIxveno()
        {
            // Builds this control's elements from its markup.
            InitializeComponent();
        }
    }
}
