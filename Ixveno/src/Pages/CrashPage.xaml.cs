/*
 * Code-behind for the crash page; its constructor just loads the XAML-defined layout.
 */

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
