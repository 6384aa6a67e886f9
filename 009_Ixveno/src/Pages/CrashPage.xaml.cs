/*
 * Code-behind for the crash page; its constructor just loads the XAML-defined layout.
 */
using Ixveno.Pages.Util;

namespace Ixveno.Pages
{
    public partial class CrashPage : BasePage
    {
        public CrashPage()
        {
            InitializeComponent();
        }
    }
}
