using System.Windows;

namespace FenleNex.Win.SharedDependencies.Utilities.UserInterface;

public static class TrayInfo
{
    /// <summary>
    /// The top-left point, in WPF units, for a window of the given size placed margin away from
    /// the notification area. The area sits at the end of the taskbar: top right when the
    /// taskbar is at the top, bottom left when it is on the left, bottom right otherwise. The
    /// work area leaves the taskbar out, so its edges tell where the taskbar is.
    /// </summary>
    public static Point GetPointToPlaceNearTrayLocation(double width, double height, int margin)
    {
        var workArea = SystemParameters.WorkArea;
        var x = workArea.Left > 0 ? workArea.Left + margin : workArea.Right - width - margin;
        var y = workArea.Top > 0 ? workArea.Top + margin : workArea.Bottom - height - margin;
        return new Point(x, y);
    }
}
