/*
 * Code-behind for the page telling users bin locking is off; construction only loads its XAML.
 */

namespace Ixveno.Pages
{
    public partial class BinLockingDeactivatedPage : BasePage
    {
        public BinLockingDeactivatedPage()
        {
            InitializeComponent();
        }
    }
}
