/*
 * Builds this page from XAML and takes BasePage's entrance animation behavior.
 */
using Ixveno.Animations;

namespace Ixveno.Pages
{
	public partial class ExpiredProjectLicensePage : BasePage
	{
		public ExpiredProjectLicensePage()
		{
			InitializeComponent();

		}
	}
}
