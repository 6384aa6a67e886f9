/*
 * The main window of the TrayMenuWithUI mode: menu, ribbon, logo, and two frames showing
 * NavigationProvider's CurrentPage and Popup through MainWindowViewModel. Closing it only hides it:
 * ClosingToTray tells StartupUI, which hides the window and shows the closed-to-tray balloon.
 */
using System.ComponentModel;
using System.Windows;

namespace Ixveno
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Raised instead of closing, with the delay in milliseconds before the window hides.
        /// </summary>
        public event Action<object, int>? ClosingToTray;

        public MainWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Application.Shutdown ignores this cancel, so Exit and Quit still close the window.
            e.Cancel = true;
            ClosingToTray?.Invoke(this, 0);
            base.OnClosing(e);
        }
    }
}
