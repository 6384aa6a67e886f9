/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixveno.Views
{
    public partial class WorkspaceError : UserControl
    {
        public WorkspaceError()
        {
            InitializeComponent();
        }
    }
}
