using System.Windows;
using System.Windows.Controls;

namespace Ixveno.Views
{
    /// <summary>
    /// Interaction logic for UpdateIxveno.xaml
    /// </summary>
    public partial class UpdateIxveno : UserControl
    {
        public UpdateIxveno()
        {
            InitializeComponent();
        }
    }
}
