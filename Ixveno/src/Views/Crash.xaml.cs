/*
 * Code-behind for a WPF user control whose content and layout come entirely from its XAML.
 */
using AvidManager;
using System.Windows.Controls;

namespace Ixveno.Views
{
    /// <summary>
    /// Interaction logic for Crash.xaml
    /// </summary>
    public partial class Crash : UserControl
    {
        public Crash()
        {
            // Loads the markup; named elements stay unset until then.
            InitializeComponent();
        }
    }
}
