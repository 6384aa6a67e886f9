/*
 * Code-behind for the outdated-license page; construction only loads its XAML markup.
 */

namespace Ixveno.Pages
{
    public partial class OutdatedLicenseInfoPage : BasePage
    {
        public OutdatedLicenseInfoPage()
        {
            InitializeComponent();
        }
    }
}
