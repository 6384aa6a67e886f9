/*
 * Shows Windows toast notifications with two lines of text, optionally with an app logo loaded
 * from a URI. Each public SendNotification overload checks the given OS version and calls the
 * matching private SendToastNotification only for Windows 10 or later. On older versions nothing
 * is shown and no error is raised. Each toast is built with the toolkit's ToastContent builder,
 * turned into an XML string, loaded into a WinRT XmlDocument and shown through a notifier created
 * for the given app name.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using FenleNex.Win.SharedDependencies.Utilities.OperatingSystem;
using System.Windows.Media.Imaging;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace FenleNex.Win.SharedDependencies.Utilities.Notification;

// methods of sending notifications
public static class NotificationHelper {
    private static System.Drawing.Icon? m_EmptyIcon;

    // main method at the end of which it will be decided whether to send via toast
    public static void SendNotification(OSVersion os, string appName, string sMessage1, string sMessage2, Uri url) {
        // OSVersion values are compared by their underlying enum value, so any value declared at
        // or above WIN10 passes.
        if (os >= OSVersion.WIN10)
            SendToastNotification(sMessage1, sMessage2, appName, url);
    }

    // prazdna ikona
    private static System.Drawing.Icon GetEmptyIcon() {
        if (m_EmptyIcon is not null)
            return m_EmptyIcon;

        // Create a transparent bitmap
        var bitmapSource = BitmapSource.Create(2, 2, 96, 96, System.Windows.Media.PixelFormats.Indexed1, new System.Windows.Media.Imaging.BitmapPalette(new List<System.Windows.Media.Color> { System.Windows.Media.Colors.Transparent }), new byte[4], 1); // 2x2 transparent pixels


        using var memoryStream = new MemoryStream();
        // create encoder to be able to save it into a stream
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
        encoder.Save(memoryStream);
        memoryStream.Seek(0, SeekOrigin.Begin);

        // I must create icon from bitmap - otherwise the directly made fromBitmapSource() - has problems with Imageoptions size requirements when displaying
        m_EmptyIcon = System.Drawing.Icon.FromHandle(new System.Drawing.Bitmap(memoryStream).GetHicon());

        return m_EmptyIcon;
    }

    // send a desktop notification about what and how is happening
    private static void SendToastNotification(string sMessage1, string sMessage2, string appName, Uri url) {
        // The first string becomes the toast's title line and the second its body line. The logo
        // source is url.AbsoluteUri, which throws InvalidOperationException for a relative Uri.
        ToastContent toastContent = new ToastContent() {
            Visual = new ToastVisual() {
                BindingGeneric = new ToastBindingGeneric() {
                    Children =
            {
                        new AdaptiveText() {
                            Text = sMessage1
                        },
                        new AdaptiveText() {
                            Text = sMessage2
                        }
                    },
                    AppLogoOverride = new ToastGenericAppLogo() {
                        Source = url.AbsoluteUri
                    }
                }
            }
        };

        var toastXml = new XmlDocument();
        // ToastNotification needs a Windows.Data.Xml.Dom.XmlDocument rather than the builder
        // object, so the generated XML string is parsed into one first.
        toastXml.LoadXml(toastContent.GetContent());

        var toast = new ToastNotification(toastXml);
        // appName serves as the application ID of the notifier, and the toast is shown under that
        // ID.
        ToastNotificationManager.CreateToastNotifier(appName).Show(toast);
    }
    public static void SendNotification(OSVersion os, string appName, string sMessage1, string sMessage2) {
        if (os >= OSVersion.WIN10)
            SendToastNotification(sMessage1, sMessage2, appName);
    }
    /// <summary>
    /// Builds the same two-line toast as the overload above but sets no AppLogoOverride.
    /// </summary>
    private static void SendToastNotification(string sMessage1, string sMessage2, string appName) {
        ToastContent toastContent = new ToastContent() {
            Visual = new ToastVisual() {
                BindingGeneric = new ToastBindingGeneric() {
                    Children =
            {
                        new AdaptiveText() {
                            Text = sMessage1
                        },
                        new AdaptiveText() {
                            Text = sMessage2
                        }
                    }
                }
            }
        };

        var toastXml = new XmlDocument();
        toastXml.LoadXml(toastContent.GetContent());

        var toast = new ToastNotification(toastXml);
        ToastNotificationManager.CreateToastNotifier(appName).Show(toast);
    }
    private static async Task RunAfterDelay(Action action, int timeoutInMilliseconds) {
        await Task.Delay(timeoutInMilliseconds);
        action();
    }
}
