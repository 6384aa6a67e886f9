/*
 * PopupPage code-behind with no logic beyond loading its XAML content in the constructor.
 */
using System.Windows.Controls;

namespace Ixveno.Pages
{
    public partial class PaidUpdatePage : PopupPage
    {
        public PaidUpdatePage()
        {
            InitializeComponent();
        }
    }
}
