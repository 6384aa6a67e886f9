/*
 * Looks up disk details by drive letter from a static list shared by all callers, built once when
 * the type initializes. Every lookup runs under one lock. It can rebuild the whole list first, and
 * when a drive is not in the list it queries that drive alone and appends the result.
 */
using System;
using System.Management;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware {
    public static partial class HardDiskInformation {
        private static readonly ILog m_Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly object m_SyncRoot = new object();

        /// <summary>
        /// The lookup code allows this list to be null and creates it when a result must be added.
        /// </summary>
        private static List<ExtendedDiskInfo> m_ExtendedDriveInfoList = GetExtendedDriveInfos();

        public static ExtendedDiskInfo GetDiskInformation(string driveLetter, bool refresh) {
            if (string.IsNullOrWhiteSpace(driveLetter)) {
                return null;
            }

            // Trailing backslashes are removed, so "C:\" is compared as "C:".
            driveLetter = driveLetter.TrimEnd('\\');

            // The lock keeps a rebuild or an append from racing with other readers of the shared
            // list.
            lock (m_SyncRoot) {
                ExtendedDiskInfo info = null;
                if (refresh) {
                    m_ExtendedDriveInfoList = GetExtendedDriveInfos();
                    info = m_ExtendedDriveInfoList?.FirstOrDefault(d => d.DriveName.Equals(driveLetter, StringComparison.CurrentCultureIgnoreCase));
                } else {
                    info = m_ExtendedDriveInfoList?.FirstOrDefault(d => d.DriveName.Equals(driveLetter, StringComparison.CurrentCultureIgnoreCase));
                }

                // A null result is not cached, so a drive that is still missing is queried again
                // on every call.
                if (info == null) {
                    info = GetExtendedDriveInfo(driveLetter);
                    if (info != null) {
                        (m_ExtendedDriveInfoList ??= new List<ExtendedDiskInfo>()).Add(info);
                    }
                }

                return info;
            }
        }
    }
}
