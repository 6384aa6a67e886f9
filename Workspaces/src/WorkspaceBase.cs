/*
 * Holds one workspace entry: a folder path, a drive letter, an enabled flag and a reachability
 * flag. Each setter raises PropertyChanged only when the new value differs, so assigning the same
 * value again notifies no one. Reachability is left out of JSON, so it exists only at runtime.
 * Derived classes can write or delete the drive's label in the file explorer under the current
 * user's registry hive.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace Workspaces
{
    public class WorkspaceBase : INotifyPropertyChanged
    {
        private string m_Path;
        public string Id { get; internal set; }
        public bool IsForceReenabled { get; set; }
        public string Path
        {
            get { return m_Path; }
            set
            {
                if (m_Path != value)
                {
                    m_Path = value;
                    OnPropertyChanged(nameof(Path));
                }
            }
        }

        private char m_DriveLetter;

        public char DriveLetter
        {
            get { return m_DriveLetter; }
            set
            {
                if (m_DriveLetter != value)
                {
                    m_DriveLetter = value;
                    OnPropertyChanged(nameof(DriveLetter));
                }
            }
        }
        private bool m_IsEnabled;

        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set
            {
                if (m_IsEnabled != value)
                {
                    m_IsEnabled = value;
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }
        private bool m_IsReachable;
        /// <summary>
        /// Excluded from serialization, so it starts false after loading and must be set again.
        /// </summary>
        [JsonIgnore]
        public bool IsReachable
        {
            get { return m_IsReachable; }
            set
            {
                if (m_IsReachable != value)
                {
                    m_IsReachable = value;
                    OnPropertyChanged(nameof(IsReachable));
                }
            }
        }

        protected void SetVolumeLabel(char driveLetter, string path)
        {
            // Opens the label key for writing if it exists; otherwise the else branch creates it,
            // so both branches write the same default value.
            using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey($@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\DriveIcons\{driveLetter}\DefaultLabel", writable: true))
            {
                if (regkey != null)
                {
                    // TrimEnd strips trailing backslashes so GetFileName yields the last folder:
                    // "C:\Projects\Alpha\" gives "Alpha", where the untrimmed path would give an
                    // empty name.
                    regkey.SetValue("", System.IO.Path.GetFileName(path.TrimEnd('\\')));
                }
                else
                {
                    using RegistryKey createdKey = Registry.CurrentUser.CreateSubKey($@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\DriveIcons\{driveLetter}\DefaultLabel");
                    createdKey.SetValue("", System.IO.Path.GetFileName(path.TrimEnd('\\')));
                }
            }
        }
        protected void RemoveVolumeLabel(char driveLetter)
        {
            // Opens the drive's whole DriveIcons entry, one level above DefaultLabel; a missing
            // key is skipped without error.
            using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey($@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\DriveIcons\{driveLetter}", writable: true))
            {
                if (regkey != null)
                {
                    regkey.DeleteSubKeyTree("");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is passed; the setters pass
        /// nameof explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
