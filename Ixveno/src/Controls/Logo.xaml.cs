/*
 * Code-behind that creates a LogoViewModel and assigns it as DataContext once InitializeComponent
 * has loaded the XAML.
 */
using System.Windows.Controls;
using Ixveno.ViewModels;

namespace Ixveno.Controls
{
    /// <summary>
    /// Interaction logic for Logo.xaml
    /// </summary>
    public partial class Logo : UserControl
    {
        LogoViewModel _viewModel;
        public Logo()
        {
            _viewModel = new LogoViewModel();
            InitializeComponent();
            DataContext = _viewModel;
        }
    }
}
