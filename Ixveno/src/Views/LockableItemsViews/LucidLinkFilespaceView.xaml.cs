/*
 * Code-behind for a WPF user control; it only loads the layout defined in its XAML and adds no
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixveno.Views.LockableItemsViews
{
    /// <summary>
    /// Interaction logic for LucidLinkFilespaceView.xaml
    /// </summary>
    public partial class LucidLinkFilespaceView : UserControl
    {
        public LucidLinkFilespaceView()
        {
            InitializeComponent();
        }
    }
}
