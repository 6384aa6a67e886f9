/*
 * Builds the page from its XAML markup; BasePage handles the load animation.
 */
using Ixveno.Animations;

namespace Ixveno.Pages
{
	public partial class IncompatibleVersionPage : BasePage
	{
		public IncompatibleVersionPage()
		{
			InitializeComponent();
		}
	}
}
