/*
 * Code-behind for a WPF user control that only loads what its XAML declares.
 */
using System.Windows.Controls;

namespace Ixveno.Views
{
    /// <summary>
    /// Interaction logic for OutdatedLicenseInfo.xaml
    /// </summary>
    public partial class OutdatedLicenseInfo : UserControl
    {
        public OutdatedLicenseInfo()
        {
            // Named elements from the XAML exist only after this call.
            InitializeComponent();
        }
    }
}
