/*
 * Declares a settings container that lists its named settings and finds one by name, and a
 * per-setting contract to get, set and delete values, optionally narrowed by a detail string.
 */
using System;
using System.Collections.Generic;

namespace Settings.Interfaces
{
    public interface ISetting
    {
        IReadOnlyList<ISpecificSetting> Settings { get; }

        ISpecificSetting GetSetting(string settingName);
    }

    public interface ISpecificSetting
    {
        String SettingName { get; }

        T GetValue<T>();

        T GetValue<T>(String settingDetail);

        void SetValue<T>(T newValue);

        void SetValue<T>(T newValue, string settingDetail);

        void DeleteValue();

        void DeleteValue(string settingDetail);
    }
}
