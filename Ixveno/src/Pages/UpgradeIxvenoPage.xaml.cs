/*
 * Code-behind for the page prompting a tool upgrade; construction only loads its XAML.
 */

namespace Ixveno.Pages
{
    public partial class UpgradeIxvenoPage : BasePage
    {
        public UpgradeIxvenoPage()
        {
            InitializeComponent();
        }
    }
}
