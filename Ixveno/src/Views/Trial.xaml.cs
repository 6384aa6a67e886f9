/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using FenleNex.Win.SharedDependencies.LicenseController.License;

namespace Ixveno.Views
{

    public partial class Trial : UserControl
    {
        public Trial()
        {
            InitializeComponent();
        }
    }
}
