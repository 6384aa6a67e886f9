using log4net;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using FenleNex.Win.SharedDependencies.LicenseController.License;

namespace AvidManager
{
    public enum AvidStatus
    {
        VALID,
        INVALID,
        MISSING,
        UNSUPPORTED
    }

    public partial class AvidCheck
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This is the maximum version allowed for users ignoring Avid updates.
        /// </summary>
        public static readonly Version AVID_ALLOWED_VERSION_MAX = new Version("25.12");
        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Unsupported versions start with this value.
        /// </summary>
        public static readonly Version AVID_UNSUPPORTED_VERSION = new Version("26.8");

        public static string avidFilePath;
        public static Version Version;

        /// <summary>
        /// This is the minimum allowed version.
        /// </summary>
        public static Version AVID_ALLOWED_VERSION_MIN
        {
            get
            {
                return GetAvidAllowedVersionMin();
            }
        }

        public AvidCheck()
        {           
        }

        /// <summary>
        /// The oldest Media Composer release that the bin locking works with.
        /// </summary>
        private static Version GetAvidAllowedVersionMin()
        {
            return new Version("18.12");
        }

        public static AvidStatus AvidVersionCheck()
        {
            m_Logger.Info($"Checking Media Composer version");
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AvidMediaComposer.exe"))
            {
                avidFilePath = (string)key?.GetValue(""); // Default value name is "".
            }
            if (avidFilePath != null && File.Exists(avidFilePath))
            {
                Version = new Version(FileVersionInfo.GetVersionInfo(avidFilePath).ProductVersion);
                _logger.Info($"Avid Media Composer version: {Version}");
                Version = new Version(Version.Major, Version.Minor);
                // Check version.
                if (Version >= AVID_UNSUPPORTED_VERSION)
                {
                    m_Logger.Info($"Avid Media Composer version {Version} is unsupported");
                    return AvidStatus.UNSUPPORTED;
                }

                // Without remaining update days the version must not exceed the maximum; otherwise the maximum is ignored.
                bool ignoreVersions = LicenseController.Instance?.LicenseInformation?.DaysWithUpdates < 0 ? Version <= AVID_ALLOWED_VERSION_MAX : true;

                if (AVID_ALLOWED_VERSION_MIN <= Version && ignoreVersions)
                {
                    m_Logger.Info($"Avid Media Composer version valid");
                    return AvidStatus.VALID;
                }
                else
                {
                    m_Logger.Info($"Avid Media Composer version invalid");
                    return AvidStatus.INVALID;
                }
            }
            m_Logger.Info($"Avid Media Composer missing");
            return AvidStatus.MISSING;
        }
    }
}
