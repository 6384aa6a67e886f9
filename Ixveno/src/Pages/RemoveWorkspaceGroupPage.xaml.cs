/*
 * PopupPage code-behind; the constructor only calls InitializeComponent to build the XAML content.
 */
using System.Windows.Controls;

namespace Ixveno.Pages
{
    public partial class RemoveWorkspaceGroupPage : PopupPage
    {
        public RemoveWorkspaceGroupPage()
        {
            InitializeComponent();
        }
    }
}
