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

        /// <summary>
        /// Any file name works as the query; the program path is written into the supplied builder,
        /// which should have room for a full path.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int FindExecutable(string forFile, string? directory, System.Text.StringBuilder result);
        static BrowserHelper()
        {
            // The logger is named after the declaring type, BrowserHelper.
            m_Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!);
        }
    }

    #endregion
}
