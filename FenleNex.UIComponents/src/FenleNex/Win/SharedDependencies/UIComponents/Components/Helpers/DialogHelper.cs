/*
 * Places a dialog over a target window using the two windows' screen position and rendered sizes.
 * ActualWidth and ActualHeight are zero until a window has been laid out, so the dialog must
 * already be measured.
 */
using System.Windows;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.Helpers;

public static class DialogHelper
{
    /// <summary>
    /// Centers a dialog window over a target window (e.g. its owner) so it appears more natural
    /// (slightly above center, like typical WPF dialogs).
    /// </summary>
    /// <param name="dialog">The dialog window to position.</param>
    /// <param name="targetOwner">The window to center the dialog over.</param>
    public static void CenterDialogAboveWindow(Window dialog, Window targetOwner)
    {
        // Ensure WindowStartupLocation is Manual so explicit Left/Top are applied.
        dialog.WindowStartupLocation = WindowStartupLocation.Manual;

        var targetPoint = targetOwner.PointToScreen(new Point(0, 0));
        // PointToScreen gives device pixels; Left and Top are in device-independent units.
        targetPoint = PresentationSource.FromVisual(targetOwner).CompositionTarget.TransformFromDevice.Transform(targetPoint);
        var targetWidth = targetOwner.ActualWidth;
        var targetHeight = targetOwner.ActualHeight;
        var dialogWidth = dialog.ActualWidth;
        var dialogHeight = dialog.ActualHeight;

        // 8px left, 34px up
        dialog.Left = targetPoint.X + (-8) + (targetWidth - dialogWidth) / 2;
        // Example: a target at screen X 100 with width 800 and a dialog of width 400 give Left =
        // 100 - 8 + 200 = 292.
        dialog.Top = targetPoint.Y + (-34) + (targetHeight - dialogHeight) / 2;
    }
}
