using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using FenleNex.Win.SharedDependencies.UpdateController.Types;
using FenleNex.Win.SharedDependencies.Utilities.OperatingSystem;
using FenleNex.Win.SharedDependencies.Utilities.Settings;
using FenleNex.Win.SharedDependencies.Utilities.Settings.Interfaces;
using Settings.Interfaces;
using Settings.Setting;

namespace Settings
{
    /// <summary>
    /// The program's settings and what the program knows about itself. The settings are kept in
    /// the registry (HKCU\Software\Ixveno) on Windows and elsewhere in the JSON file
    /// Settings.json in AppDataPath.
    /// </summary>
    public class SettingProvider : ISetting, INotifyPropertyChanged
    {
        private const string AppName = "Ixveno";
        private static SettingProvider _instance;
        private static readonly object _instanceLock = new object();
        private readonly List<ISpecificSetting> _settings;
        private int _availableUpdatesCount;
        private bool _isBinLockingActivated;

        private SettingProvider()
        {
            Store = OperatingSystem.IsWindows() ? RegistrySettings.Instance : JsonSettings.Instance();
            Store.Initialize(AppName);

            // Settings read as default(T) until stored, unless a default is given here.
            _settings = new List<ISpecificSetting>
            {
                new LicenseType(),
                new UserApi(),
                new WorkspaceStartDriveLetter(),
                new PlainSetting("StartupType"),
                new PlainSetting("StartupWindowPopupEnabled", true),
                new PlainSetting("CheckForUpdatesOnStartupEnabled", true),
                new PlainSetting("BetaUpdatesEnabled"),
                new PlainSetting("AlternativeLoadEnabled"),
                new PlainSetting("ACLSupportEnabled"),
                new PlainSetting("NexisSupportEnabled"),
                new PlainSetting("DebugLoggingEnabled"),
                new PlainSetting("License"),
                new PlainSetting("Ignored"),
                new PlainSetting("AlertOptOut"),
                new PlainSetting("SentryDsn")
            };
        }

        public static SettingProvider Instance
        {
            get
            {
                lock (_instanceLock)
                {
                    return _instance ??= new SettingProvider();
                }
            }
        }

        internal ISettingsProvider Store { get; }

        public IReadOnlyList<ISpecificSetting> Settings => _settings;

        public ISpecificSetting GetSetting(string settingName)
        {
            return _settings.FirstOrDefault(setting => setting.SettingName == settingName)
                ?? throw new ArgumentException("Setting: " + settingName + " does not exists");
        }

        public string ExecutingAssemblyDirectoryPath => Path.GetDirectoryName(ApplicationInfo.ExecutablePath);

        /// <summary>
        /// The user's folder of the program: logs, workspace files and, off Windows, the settings.
        /// </summary>
        public string AppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName);

        /// <summary>
        /// The background service's folder, whose logs go into the support logs.
        /// </summary>
        public string ServiceDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppName + "Service");

        public Version ApplicationVersion => ApplicationInfo.ApplicationVersion;

        public ReleaseTypeEnum AppReleaseType => ReleaseTypeEnum.RELEASE;

        public string CompleteAcknowledgementsPath => Path.Combine(ExecutingAssemblyDirectoryPath, "Acknowledgements.txt");

        public OSVersion OSVersion => OSVersionInfo.GetOSVersion();

        /// <summary>
        /// True unless a local licence server is set (ixveno://licenseactivation?mode=local sets
        /// one, mode=remote deletes it).
        /// </summary>
        public bool RemoteActivation => string.IsNullOrEmpty(GetSetting("License").GetValue<string>("LocalServerAddress"));

        public int AvailableUpdatesCount
        {
            get => _availableUpdatesCount;
            set
            {
                _availableUpdatesCount = value;
                OnPropertyChanged();
            }
        }

        public bool UpdatesAvailable => AvailableUpdatesCount > 0;

        public bool IsBinLockingActivated
        {
            get => _isBinLockingActivated;
            set
            {
                _isBinLockingActivated = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
