/*
 * BasePage code-behind; the constructor only calls InitializeComponent to build the XAML content.
 */
using System.Windows.Controls;

namespace Ixveno.Pages
{
    public partial class UnlicensedPage : BasePage
    {
        public UnlicensedPage()
        {
            InitializeComponent();
        }
    }
}
