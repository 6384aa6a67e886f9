namespace Settings.Setting
{
    /// <summary>
    /// A setting with no rules of its own, for every name that has no class of its own. Its value
    /// reads as the default given here until one is stored; its details read as default(T).
    /// </summary>
    internal class PlainSetting : SpecificSettingBase
    {
        private readonly string _settingName;
        private readonly object _defaultValue;

        public PlainSetting(string settingName, object defaultValue = null)
        {
            _settingName = settingName;
            _defaultValue = defaultValue;
        }

        public override string SettingName => _settingName;

        public override T GetValue<T>() => GetRegistryValue(_defaultValue is T defaultValue ? defaultValue : default);
    }
}
