/*
 * Builds this page from its markup; the load animation comes from BasePage.
 */
using Ixveno.Animations;

namespace Ixveno.Pages
{
	public partial class BinLockingErrorPage : BasePage
	{
		public BinLockingErrorPage()
		{
			InitializeComponent();

		}
	}
}
