/*
 * Stores application settings as values under the current user's Software\{appName} key, and keeps
 * each registered setting's current value in memory alongside the registry. Initialize must run
 * first. It sets the key paths, creates the user key if it is absent, and copies the Policies
 * values of the local machine and then of the current user into that key, so a user-hive policy
 * overwrites a machine policy of the same name. AddSupportedSetting then registers a definition,
 * taking its default from HKLM and its current value from the user key. Reads come from memory,
 * while Set and DeleteValue update both memory and registry.
 */
using Microsoft.Win32;
using FenleNex.Win.SharedDependencies.Utilities.Settings.Interfaces;
using System.ComponentModel;

namespace FenleNex.Win.SharedDependencies.Utilities.Settings
{
    /// <summary>
    /// Interfaces with the underlying registry to store application configurations.
    /// Singleton class.
    /// </summary>
    public partial class RegistrySettings : ISettingsProvider, INotifyPropertyChanged
    {
        /// <summary>
        /// Hive roots taken once in the constructor; every subkey opened under them is disposed
        /// after use.
        /// </summary>
        private readonly RegistryKey _currentUser;
        private readonly RegistryKey _localMachine;
        /// <summary>
        /// Registered settings keyed by Name with the default string comparer, so lookups are
        /// case-sensitive even though the registry value they map to is named by StoreName when one
        /// is set.
        /// </summary>
        private Dictionary<string, ISettingDefinition>? _supportedSettings = new();
        /// <summary>
        /// Backing field for Instance, filled on first access.
        /// </summary>
        private static RegistrySettings? _registrySettings;
        private string? _appName;
        private string? _settingsSubKey;
        private string? _policiesSubKey;
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Private, so the only instance comes through Instance.
        /// </summary>
        private RegistrySettings()
        {
            _currentUser = Registry.CurrentUser;
            _localMachine = Registry.LocalMachine;
        }
        /// <summary>
        /// With appName "MyApp", settings live in HKCU\Software\MyApp and policies are read from
        /// Software\Policies\MyApp in both hives. The key is created before copying because
        /// CopyPolicyValues returns early when the settings key cannot be opened.
        /// </summary>
        public void Initialize(string appName)
        {
            _appName = appName;
            _settingsSubKey = $@"Software\{appName}";
            _policiesSubKey = $@"Software\Policies\{appName}";
            CreateAppNameKey();
            CopyLocalMachinePolicyValues();
            CopyCurrentUserPolicyValues();
        }
        private void RegisterSetting(string name, object value)
        {
            AddSupportedSetting(name, value, false, null);
        }
        public void AddSupportedSetting(string name, object defaultValue)
        {
            AddSupportedSetting(name, defaultValue, false, null);
        }
        /// <summary>
        /// storeName, when given, names the registry value in place of name for every read, write
        /// and delete of this setting.
        /// </summary>
        public void AddSupportedSetting(string name, object value, bool firePropertyChanged = false, string? storeName = null)
        {
            var setting = new SettingDefinition<object, object>(name, value)
            {
                FirePropertyChanged = firePropertyChanged,
                StoreName = storeName
            };

            AddSupportedSetting(setting);
        }
        public void AddSupportedSetting<TSurface, TStored>(SettingDefinition<TSurface, TStored> setting)
        {
            var name = setting.Name;
            // Before Initialize, registration is silently skipped, so later lookups of that name
            // report false.
            if (_appName == null)
            {
                return;
            }

            // The first registration of a name wins; a later one with the same name is ignored,
            // including its default.
            if (_supportedSettings.ContainsKey(name))
            {
                return;
            }

            // Both steps read the registry once, at registration; later external changes to the
            // registry are not picked up.
            ApplyHklmDefault(setting);

            SeedCurrentValue(setting);

            _supportedSettings.Add(name, setting);
        }

        private void WriteRegistryValue(ISettingDefinition setting)
        {
            // The value is written under StoreName when present, but PropertyChanged carries the
            // setting's Name.
            SaveValueToRegistry(setting.StoreName ?? setting.Name, ((ISettingCurrentValue)setting).CurrentValue);

            if (setting.FirePropertyChanged)
            {
                OnPropertyChanged(setting.Name);
            }
        }

        public void SaveValueToRegistry(string valueName, object? value)
        {
            // The kind follows the runtime type: bool, int and enum values become DWord, strings
            // become String, and byte arrays become Binary. Anything else, such as a long or a
            // null, throws before any key is opened.
            var valueKind = value switch
            {
                bool or int or Enum => RegistryValueKind.DWord,
                string => RegistryValueKind.String,
                byte[] => RegistryValueKind.Binary,
                _ => throw new ArgumentException($"Unsupported registry value type: {value?.GetType()}", nameof(value))
            };

            using var key = _currentUser.OpenSubKey(_settingsSubKey, true);
            // If the user settings key cannot be opened, the write is dropped without error.
            if (key == null)
            {
                return;
            }

            key.SetValue(valueName, value, valueKind);
        }

        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public bool TryGetAsDecimal(string name, out decimal value)
        {
            value = 0M;
            if (!TryGetAs<decimal>(name, out value!))
            {
                return false;
            }

            // The bounds are strict, so a stored decimal.MaxValue converts but still reports false
            // while value keeps it.
            if (value > decimal.MinValue && value < decimal.MaxValue)
            {
                return true;
            }

            return false;
        }
        public bool TryGetAs<T>(string name, out T? value)
        {
            // The result only says whether the name is registered. A registered setting with no
            // stored value returns true, with value converted from null.
            var result = TryGetValue(name, out var valueObj);
            // Converted, not cast, so a stored DWord reads as the bool or enum it was written from.
            value = SettingValueConverter.ConvertTo<T>(valueObj);

            return result;
        }
        public bool TryGetValue(string name, out object? value)
        {
            if (_supportedSettings != null)
            {
                if (_supportedSettings.TryGetValue(name, out var setting))
                {
                    // This is the raw value last read from or written to the user key. No default
                    // is substituted here; GetValue does that.
                    value = ((ISettingCurrentValue)setting).CurrentValue;
                    return true;
                }
                else
                {
                    value = null;

                    return false;
                }
            }
            else
            {
                value = null;
                return false;
            }
        }
        public void Set(string name, object value)
        {
            // A name not registered yet takes the new-setting branch.
            if (!_supportedSettings?.ContainsKey(name) ?? false)
            {
                // Written first, so the new setting's current value is seeded from what was written.
                SaveValueToRegistry(name, value);
                AddSupportedSetting(name, value);
                return;
            }

            // An unchanged value causes no write and no event. Equals compares the boxed values,
            // so an int 1 and a bool true count as different.
            if (Equals(((ISettingCurrentValue)_supportedSettings[name]).CurrentValue, value))
            {
                return;
            }

            ((ISettingCurrentValue)_supportedSettings[name]).CurrentValue = value;
            // Writes under the setting's store name and raises PropertyChanged only if the
            // definition asks for it.
            WriteRegistryValue(_supportedSettings[name]);
        }
        /// <summary>
        /// A value the user has not stored reads as the default, which an HKLM value replaces.
        /// </summary>
        public T GetValue<T>(string name)
        {
            TryGetValue(name, out var value);
            // An unregistered name leaves value null and reaches the dictionary indexer, which
            // throws KeyNotFoundException.
            return SettingValueConverter.ConvertTo<T>(value ?? _supportedSettings[name].DefaultValue);
        }
        /// <summary>
        /// T only fixes the compile-time type; the registry kind written still depends on the
        /// runtime value.
        /// </summary>
        public void SetValue<T>(string name, T value) => Set(name, value);
        /// <summary>
        /// The registration is kept; only the stored user value is deleted and the current value
        /// cleared.
        /// </summary>
        public void DeleteValue(string name) => RemoveSetting(name);
        private void ApplyHklmDefault(ISettingDefinition setting)
        {
            var subKeyName = setting.StoreName ?? setting.Name;
            // Reads the same-named value under HKLM\Software\{appName}, opened read-only.
            using var policiesKey = _localMachine.OpenSubKey(_settingsSubKey);
            object? hklmValue = policiesKey?.GetValue(subKeyName);
            if (hklmValue == null)
            {
                return;
            }

            // A ReadConverter, when present, takes precedence over type conversion.
            if (setting.ReadConverter != null)
            {
                ((ISettingDefaultValue)setting).DefaultValue = setting.ReadConverter(hklmValue);
                return;
            }

            // Without a converter the policy value is converted to the type of the registered
            // default, for example a DWord 1 for a bool default becomes true; with no default it
            // is kept as read.
            var settingType = setting.DefaultValue?.GetType() ?? hklmValue.GetType();
            ((ISettingDefaultValue)setting).DefaultValue = settingType.IsEnum
                ? Enum.ToObject(settingType, hklmValue)
                : Convert.ChangeType(hklmValue, settingType);
        }
        private void SeedCurrentValue(ISettingDefinition setting)
        {
            var valueName = setting.StoreName ?? setting.Name;
            // A missing key or value seeds null. Otherwise the raw registry object is kept, for
            // example a DWord as an int.
            using var key = _currentUser.OpenSubKey(_settingsSubKey);
            ((ISettingCurrentValue)setting).CurrentValue = key?.GetValue(valueName);
        }
        private void RemoveSetting(string name)
        {
            if (!_supportedSettings.TryGetValue(name, out var setting))
            {
                return;
            }

            var valueName = setting.StoreName ?? setting.Name;
            using var readKey = _currentUser.OpenSubKey(_settingsSubKey);
            // With nothing stored there is nothing to delete, so memory is left as is and no event
            // is raised.
            if (readKey == null || readKey.GetValue(valueName) == null)
            {
                return;
            }

            using (var writeKey = _currentUser.OpenSubKey(_settingsSubKey, true))
            {
                writeKey?.DeleteValue(valueName);
            }

            ((ISettingCurrentValue)setting).CurrentValue = null;
            // The event uses the Name passed in, not StoreName.
            if (setting.FirePropertyChanged)
            {
                OnPropertyChanged(name);
            }
        }
        /// <summary>
        /// Copies every value under the hive's Policies\{appName} key into the user settings key,
        /// keeping each value's registry kind and overwriting same-named values. Settings already
        /// registered keep their in-memory values.
        /// </summary>
        private void CopyPolicyValues(RegistryKey hive)
        {
            using var policiesKey = hive.OpenSubKey(_policiesSubKey);
            if (policiesKey == null) return;
            using var settingsKey = _currentUser.OpenSubKey(_settingsSubKey, true);
            if (settingsKey == null) return;
            foreach (var valueName in policiesKey.GetValueNames())
            {
                var value = policiesKey.GetValue(valueName);
                var valueKind = policiesKey.GetValueKind(valueName);
                settingsKey.SetValue(valueName, value, valueKind);
            }
        }
        private void CopyLocalMachinePolicyValues()
        {
            CopyPolicyValues(_localMachine);
        }
        private void CopyCurrentUserPolicyValues()
        {
            CopyPolicyValues(_currentUser);
        }
        private void CreateAppNameKey()
        {
            // Creates the user settings key only when it does not exist yet.
            if (_currentUser.OpenSubKey(_settingsSubKey) == null)
            {
                _ = _currentUser.CreateSubKey(_settingsSubKey);
            }
        }
        public static RegistrySettings Instance
        {
            get
            {
                // Created on first access. Initialize is not called here, so callers must call it
                // before registering settings.
                if (_registrySettings == null)
                {
                    _registrySettings = new RegistrySettings();
                }

                return _registrySettings;
            }
        }
    }

}
