/*
 * Code-behind for a PopupPage whose constructor only builds its XAML-defined content.
 */
using System.Windows.Controls;

namespace Ixveno.Pages
{
    public partial class TrialRequestPage : PopupPage
    {
        public TrialRequestPage()
        {
            InitializeComponent();
        }
    }
}
