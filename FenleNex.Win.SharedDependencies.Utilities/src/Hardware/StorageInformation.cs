using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using log4net;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware
{
	/// <summary>
	/// Class to Get IoStatus Information and drive type.
	/// </summary>
	public static class StorageInformation
	{
		/// <summary>
		/// Logger instance
		/// </summary>
		private static readonly ILog m_Logger;

        /// <summary>
        /// Sync Root for this class used for locking.
        /// </summary>
        private static readonly object m_SyncRoot;

		/// <summary>
		/// This is the master list off all extended drive information in this computer.
		/// </summary>
		private static List<ExtendedStorageInformation> m_ExtendedDriveInfoList;

		/// <summary>
		/// Static constructor.
		/// </summary>
		static StorageInformation()
		{
			m_Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
			m_SyncRoot = new object();
			// Runs once, on first use of the class. The cache is filled by a full drive query
			// before any lookup.
			m_ExtendedDriveInfoList = GetExtendedDriveInfos();
		}

		/// <summary>
		/// Get the extended information for the storage device for the passed path.
		/// The storage information is reloaded from the system when it is not known or when a refresh is forced.
		/// </summary>
		/// <param name="fullPath"></param>
		/// <param name="forceRefresh"></param>
		/// <returns></returns>
		public static ExtendedStorageInformation GetStorageInformation(string fullPath, bool forceRefresh)
		{
			// Null, empty or whitespace paths return null without taking the lock.
			if (string.IsNullOrWhiteSpace(fullPath))
			{
				return null;
			}

			string driveLetter = fullPath.TrimEnd('\\');

			// Lookup, reload and add all run under one lock, so two callers cannot swap or extend
			// the list at the same time.
			lock (m_SyncRoot)
			{
				ExtendedStorageInformation returnValue = null;

				if (!forceRefresh)
				{
					// Cache lookup by identifier, ignoring case under the current culture, so "c:"
					// and "C:" match the same entry. A trailing backslash was already removed from
					// the path, so "C:\" is looked up as "C:".
					returnValue =
						m_ExtendedDriveInfoList?.FirstOrDefault(dvi => dvi.Identifier.Equals(driveLetter, StringComparison.CurrentCultureIgnoreCase));
				}

				if (returnValue == null)
				{
					// Reached on a cache miss or a forced refresh. The whole cached list is
					// replaced by a fresh system query, not merged with the old one.
					m_ExtendedDriveInfoList = GetExtendedDriveInfos();
					returnValue =
						m_ExtendedDriveInfoList?.FirstOrDefault(dvi => dvi.Identifier.Equals(driveLetter, StringComparison.CurrentCultureIgnoreCase));

					if (returnValue == null)
					{
						// The drive is still missing after a full reload, so it is queried on its
						// own. Only a non-null result is added, which keeps nulls out of the
						// cache.
						returnValue = GetExtendedDriveInfo(driveLetter);
						if (returnValue != null)
						{
							m_ExtendedDriveInfoList.Add(returnValue);
						}
					}
				}

				return returnValue;
			}
		}

		/// <summary>
		/// Method to get Drives Information for the specified drive. Drive Letter needs to
		/// be in the form "C:". A null value will be returned if the drive is not found.
		/// </summary>
		/// <param name="driveName">drive letter</param>
		/// <returns>Storage device information</returns>
		private static ExtendedStorageInformation GetExtendedDriveInfo(string driveName)
		{
			//Create a new ExtendedDriveInfo object
			var returnvalue = new ExtendedStorageInformation(AccessType.UserAccess, string.Empty, string.Empty, string.Empty, string.Empty);

			// Both a backslash and a colon are stripped, so "C:\", "C:" and "C" all reduce to "C".
			// The query then appends the colon again.
			string trimmedName = driveName.TrimEnd('\\').TrimEnd(':');

			//Create our ManagementObject searcher
			ManagementObjectSearcher mos = new ManagementObjectSearcher();

			//Search for the drive with the specified driveName
			var searchString = $"select * from Win32_LogicalDisk where SystemName='{EscapeWqlValue(Environment.MachineName)}' and Name='{EscapeWqlValue(trimmedName)}:'";
			mos.Query = new ObjectQuery(searchString);
			ManagementObjectCollection moc = mos.Get();
			foreach (ManagementObject mo in moc)
			{
				try
				{
					//Populate all of the fields of the ExtendedDriveInfo object
					returnvalue.WindowsNt = true;
					// Only the first matching disk is used, and the method returns on it.
					return returnvalue;
				}
				catch (Exception ex)
				{
					m_Logger.Error("Error while obtaining HDD information", ex);
					throw ex;
				}
			}

			//If no HDD with the specified drive letter was found, return null
			return null;
		}

		/// <summary>
		/// Escapes a value for use inside a quoted WQL string literal.
		/// </summary>
		/// <param name="value">value to escape</param>
		/// <returns>escaped value</returns>
		private static string EscapeWqlValue(string value)
		{
			// Backslashes are doubled before quotes are escaped. Done in the other order, the
			// backslash added before a quote would be doubled too, e.g. "a'b" would become "a\\'b"
			// instead of "a\'b".
			return (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
		}

		/// <summary>
		/// Method to get Drives Information for all drives. This call will enumerate all drives in the system
		/// and return an ExtendedDriveInfo object for each drive.
		/// </summary>
		/// <returns>Collection - Extended storage device information</returns>
		public static List<ExtendedStorageInformation> GetExtendedDriveInfos()
		{
			List<ExtendedStorageInformation> returnValue = new List<ExtendedStorageInformation>();

			//Create our ManagementObjectSearcher
			string searchString = $"select * from Win32_LogicalDisk where SystemName='{Environment.MachineName}' ";
			ManagementObjectSearcher mos = new ManagementObjectSearcher(searchString);

			//Fill the collection with all drive letters on the system
			ManagementObjectCollection moc = mos.Get();
			foreach (ManagementObject mo in moc)
			{
				//For each collection, populate an ExtendedDriveInfo
				//item and add it to the collection
				var driveInfo = new ExtendedStorageInformation(AccessType.UserAccess, string.Empty, string.Empty, string.Empty, string.Empty);

				//Populate all of the fields of the ExtendedStorageInformation object
				driveInfo.WindowsNt = true;
				try
				{
					returnValue.Add(driveInfo);
				}
				catch (Exception e)
				{
					m_Logger.Error("Error while obtaining extended drive infos", e);
					throw e;
				}
			}

			//Return the collection
			return returnValue;
		}
	}
}
