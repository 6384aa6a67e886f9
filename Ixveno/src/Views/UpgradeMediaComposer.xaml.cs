/*
 * Code-behind for a WPF user control with no behaviour beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Ixveno.Views
{
    /// <summary>
    /// Interaction logic for UpgradeMediaComposer.xaml
    /// </summary>
    public partial class UpgradeMediaComposer : UserControl
    {
        public UpgradeMediaComposer()
        {
            // Creates the elements declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
