/*
 * Handles preview mouse-wheel events from a ScrollViewer. It marks them handled so the default
 * scroll does not run, and scrolls by a scaled delta instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixveno.Views
{
    public partial class WorkspaceImportList : UserControl
    {
        public WorkspaceImportList()
        {
            InitializeComponent();
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;

            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer is not null)
            {
                // One wheel notch of 120 moves the offset up by 6; negative deltas scroll down.
                var verticalDelta = e.Delta * 0.05;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - verticalDelta);
            }
        }
    }
}
