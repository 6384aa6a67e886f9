/*
 * Code-behind for a BasePage whose constructor only builds its XAML-defined content.
 */
using System.Windows.Controls;

namespace Ixveno.Pages
{
    public partial class LicenseErrorPage : BasePage
    {
        public LicenseErrorPage()
        {
            InitializeComponent();
        }
    }
}
