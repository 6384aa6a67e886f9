/*
 * Exposes application image resources as static properties so callers need no resource keys; each
 * getter looks its key up again on every read, with nothing cached.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Ixveno
{
    public class UIDefines
    {
        /// <summary>
        /// The as cast yields null when the found resource is not a BitmapImage.
        /// </summary>
        public static BitmapImage AppLogo { get { return Application.Current.FindResource("ImageIxvenoLogo") as BitmapImage; } }
        public static BitmapImage AppTrayIcon { get { return Application.Current.FindResource("ImageIxvenoTrayIcon") as BitmapImage; } }
        public static BitmapImage SalonLogo { get { return Application.Current.FindResource("ImageSalonLogo") as BitmapImage; } }
        public static BitmapImage SanFusionLogo { get { return Application.Current.FindResource("ImageSanFusionLogo") as BitmapImage; } }
        public static BitmapImage BinLockingActivatedMenuIcon { get { return Application.Current.FindResource("ImageBinLockingActivatedMenuIcon") as BitmapImage; } }
    }
}
