using System.Windows.Controls;

namespace Ixveno.Views
{
    /// <summary>
    /// Interaction logic for UnsupportedMediaComposer.xaml
    /// </summary>
    public partial class UnsupportedMediaComposer : UserControl
    {
        public UnsupportedMediaComposer()
        {
            InitializeComponent();
        }
    }
}
