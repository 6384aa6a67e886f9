/*
 * Code-behind for the page prompting an editing-suite upgrade; construction only loads XAML.
 */

namespace Ixveno.Pages
{
    public partial class UpgradeMediaComposerPage : BasePage
    {
        public UpgradeMediaComposerPage()
        {
            InitializeComponent();
        }
    }
}
