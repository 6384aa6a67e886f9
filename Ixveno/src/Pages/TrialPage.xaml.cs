/*
 * PopupPage code-behind; the constructor only calls InitializeComponent to build the XAML content.
 */
using System.Windows.Controls;

namespace Ixveno.Pages
{
    public partial class TrialPage : PopupPage
    {
        public TrialPage()
        {
            InitializeComponent();
        }
    }
}
