/*
 * Builds this page from its XAML markup and takes BasePage's load animation.
 */
using Ixveno.Animations;

namespace Ixveno.Pages
{
	public partial class BinLockingActivatedPage : BasePage
	{
		public BinLockingActivatedPage()
		{
			InitializeComponent();

		}
	}
}
