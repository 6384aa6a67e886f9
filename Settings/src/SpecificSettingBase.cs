using System;
using FenleNex.Win.SharedDependencies.Utilities.Settings.Interfaces;
using Newtonsoft.Json;
using Settings.Interfaces;

namespace Settings
{
    /// <summary>
    /// Base of every setting. Its value is kept in SettingProvider's store under the setting's name,
    /// and a detail's value under "name.detail". Bool, int, enum, string and byte[] values are
    /// stored as they are; any other value, such as an EnabledByUserModel or a port number, as JSON
    /// text. A value that was never stored, or was deleted, reads as the default the reader gives.
    /// </summary>
    internal abstract class SpecificSettingBase : ISpecificSetting
    {
        /// <summary>
        /// The class name, so that GetSetting("LicenseType") finds the LicenseType class.
        /// </summary>
        public virtual string SettingName => GetType().Name;

        public virtual T GetValue<T>() => GetRegistryValue(default(T));

        public virtual T GetValue<T>(string settingDetail) => GetRegistryValueSpecialization(default(T), settingDetail);

        public virtual void SetValue<T>(T newValue) => SetRegistryKeyValue(newValue);

        public virtual void SetValue<T>(T newValue, string settingDetail) => SetRegistryKeyValue(newValue, settingDetail);

        public virtual void DeleteValue() => DeleteRegistryKeyValue();

        public virtual void DeleteValue(string settingDetail) => DeleteRegistryKeyValue(settingDetail);

        protected T GetRegistryValue<T>(T defaultValue) => ReadValue(SettingName, defaultValue);

        protected T GetRegistryValueSpecialization<T>(T defaultValue, string valueName) => ReadValue(SettingName + "." + valueName, defaultValue);

        protected void SetRegistryKeyValue<T>(T newValue) => WriteValue(SettingName, newValue);

        protected void SetRegistryKeyValue<T>(T newValue, string valueName) => WriteValue(SettingName + "." + valueName, newValue);

        protected void DeleteRegistryKeyValue() => Register(SettingName).DeleteValue(SettingName);

        protected void DeleteRegistryKeyValue(string valueName) => Register(SettingName + "." + valueName).DeleteValue(SettingName + "." + valueName);

        protected void ValidateIsEnum<T>(T newValue)
        {
            if (!typeof(T).IsEnum)
            {
                ThrowArgumentException("Setting: " + SettingName + " takes an enum, not " + typeof(T).Name);
            }
        }

        protected void ValidateIsString<T>() => ValidateIsOfType<T>(typeof(string));

        protected void ValidateIsString<T>(T newValue) => ValidateIsOfType<T>(typeof(string));

        protected void ValidateIsOfType<T>(Type type)
        {
            if (typeof(T) != type)
            {
                ThrowArgumentException("Setting: " + SettingName + " takes " + type.Name + ", not " + typeof(T).Name);
            }
        }

        protected void ThrowArgumentException(string message) => throw new ArgumentException(message);

        /// <summary>
        /// Registered with no default, so the store reads null for a value it does not hold and the
        /// reader's default applies.
        /// </summary>
        private static ISettingsProvider Register(string name)
        {
            var store = SettingProvider.Instance.Store;
            store.AddSupportedSetting(name, null);
            return store;
        }

        private static bool IsStoredAsIs(Type type) =>
            type == typeof(bool) || type == typeof(int) || type == typeof(string) || type == typeof(byte[]) || type.IsEnum;

        private static T ReadValue<T>(string name, T defaultValue)
        {
            var store = Register(name);
            if (store.GetValue<object>(name) == null)
            {
                return defaultValue;
            }

            return IsStoredAsIs(typeof(T)) ? store.GetValue<T>(name) : JsonConvert.DeserializeObject<T>(store.GetValue<string>(name));
        }

        private static void WriteValue<T>(string name, T newValue) =>
            Register(name).SetValue<object>(name, IsStoredAsIs(typeof(T)) ? newValue : JsonConvert.SerializeObject(newValue));
    }
}
