using System.Windows.Controls;

namespace Ixveno.Pages
{
    /// <summary>
    /// Interaction logic for NoActivationsLeftPage.xaml
    /// </summary>
    public partial class NoActivationsLeftPage : BasePage
    {
        public NoActivationsLeftPage()
        {
            InitializeComponent();
        }
    }
}
