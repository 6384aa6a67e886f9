/*
 * Code-behind for a WPF user control; it only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixveno.Views
{
    /// <summary>
    /// Interaction logic for UpdateMediaComposer.xaml
    /// </summary>
    public partial class UpdateMediaComposer : UserControl
    {
        public UpdateMediaComposer()
        {
            InitializeComponent();
        }
    }
}
