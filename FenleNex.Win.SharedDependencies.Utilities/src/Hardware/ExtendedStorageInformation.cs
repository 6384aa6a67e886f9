/*
 * Holds descriptive facts about one storage volume: its access type, device id, volume name, file
 * system and description. Each value sits in a private field behind a public property that can be
 * read and set, with no checks or logic in between.
 */
using System.Management;
using log4net;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware {
    public class ExtendedStorageInformation {
        /// <summary>
        /// Until something assigns them, the strings stay null and Access keeps the default value
        /// of AccessType.
        /// </summary>
        private AccessType m_Access;

        private string m_DeviceId;

        private string m_VolumeName;

        private string m_FileSystem;

        private string m_Description;

        public AccessType Access {
            get { return m_Access; }
            set { m_Access = value; }
        }

        public string DeviceId {
            get { return m_DeviceId; }
            set { m_DeviceId = value; }
        }

        public string VolumeName {
            get { return m_VolumeName; }
            set { m_VolumeName = value; }
        }

        public string FileSystem {
            get { return m_FileSystem; }
            set { m_FileSystem = value; }
        }

        public string Description {
            get { return m_Description; }
            set { m_Description = value; }
        }
    }
}
