/*
 * Builds this page from its markup; BasePage supplies the load animation.
 */
using Ixveno.Animations;

namespace Ixveno.Pages
{
	public partial class InvalidLicenseInfoPage : BasePage
	{
		public InvalidLicenseInfoPage()
		{
			InitializeComponent();

		}
	}
}
