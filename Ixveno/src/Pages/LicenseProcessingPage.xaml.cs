/*
 * BasePage code-behind with no logic beyond loading its XAML content in the constructor.
 */
using System.Windows.Controls;

namespace Ixveno.Pages
{
    public partial class LicenseProcessingPage : BasePage
    {
        public LicenseProcessingPage()
        {
            InitializeComponent();
        }
    }
}
