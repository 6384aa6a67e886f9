/*
 * BasePage code-behind with no logic beyond loading its XAML content in the constructor.
 */
using System.Windows.Controls;

namespace Ixveno.Pages
{
    public partial class MissingMediaComposerPage : BasePage
    {
        public MissingMediaComposerPage()
        {
            InitializeComponent();
        }
    }
}
