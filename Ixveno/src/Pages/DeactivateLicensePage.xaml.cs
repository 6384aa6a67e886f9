/*
 * Builds the page from its markup; BasePage supplies the load-time animation.
 */
using Ixveno.Animations;

namespace Ixveno.Pages
{
	public partial class DeactivateLicensePage : BasePage
	{
		public DeactivateLicensePage()
		{
			InitializeComponent();
		}
	}
}
