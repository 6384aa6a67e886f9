/*
 * Builds this page from its XAML, with BasePage handling the entrance animation.
 */
using Ixveno.Animations;

namespace Ixveno.Pages
{
	public partial class BinLockingNoVolumesPage : BasePage
	{
		public BinLockingNoVolumesPage()
		{
			InitializeComponent();

		}
	}
}
