namespace Ixveno.Pages
{
    public partial class UnsupportedMediaComposerPage : BasePage
    {
        public UnsupportedMediaComposerPage()
        {
            InitializeComponent();
        }
    }
}
