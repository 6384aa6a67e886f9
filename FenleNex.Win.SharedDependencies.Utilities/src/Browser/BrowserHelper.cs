/*
 * Opens a URL in the default browser through the shell and logs any failure to a log4net logger
 * that the static constructor creates; it also exposes the shell32 FindExecutable import.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using Microsoft.Win32;

namespace FenleNex.Win.SharedDependencies.Utilities.Browser
{
    #region Helpers

    public static class BrowserHelper
    {
        private static readonly ILog m_Logger;

        [DllImport("shell32.dll")]
        public static extern int FindExecutable(string forFile, string? directory, System.Text.StringBuilder result);
        /// <summary>
        /// Opens the URL, unchanged, in the user's default browser through the shell. A failure is
        /// logged and gives false.
        /// </summary>
        public static bool OpenInDefaultBrowser(string url)
        {
            try
            {
                // UseShellExecute must be true: a URL is not an executable, so starting it without
                // the shell throws.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
                return true;
            }
            catch (Exception ex)
            {
                m_Logger.Error($"Could not open '{url}' in the default browser", ex);
                return false;
            }
        }

        static BrowserHelper()
        {
            // Reflection gives the declaring type, BrowserHelper, so log entries appear under that
            // class's logger name.
            m_Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!);
        }
    }

    #endregion
}
