/*
 * Code-behind for the page telling users bin locking is off; construction only loads its XAML.
 */
using Ixveno.Pages.Util;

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
