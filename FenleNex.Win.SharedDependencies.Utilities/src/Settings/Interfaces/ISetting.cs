/*
 * Describes a setting by name, store name, default value, change-notification flag, and read and
 * write converters mapping object to object. Two internal interfaces expose a settable default
 * value and a settable current value.
 */
using System;
// ReSharper disable UnusedMemberInSuper.Global

namespace FenleNex.Win.SharedDependencies.Utilities.Settings.Interfaces
{
    public interface ISettingDefinition
    {
        string Name { get; }

        string StoreName { get; }

        object DefaultValue { get; }

        bool FirePropertyChanged { get; }

        Func<object, object> ReadConverter { get; }

        Func<object, object> WriteConverter { get; }
    }

    internal interface ISettingDefaultValue
    {
        object DefaultValue { get; set; }
    }

    internal interface ISettingCurrentValue
    {
        object CurrentValue { get; set; }
    }
}
