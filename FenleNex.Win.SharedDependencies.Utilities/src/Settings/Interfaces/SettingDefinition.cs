/*
 * Describes one named setting with a typed default, an untyped current value and optional
 * converters between surface and stored types, which the interface members wrap as object
 * functions that cast on entry.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities.Settings.Interfaces;

public class SettingDefinition<TSurface, TStored> : ISettingDefinition, ISettingCurrentValue, ISettingDefaultValue
{
    #region Private fields

    private readonly string _name;
    private TSurface _defaultValue;
    /// <summary>
    /// Untyped and never cast, so any value set through ISettingCurrentValue is kept as given.
    /// </summary>
    private object _currentValue;

    #endregion

    public SettingDefinition(string name, TSurface defaultValue)
    {
        _name = name;
        _defaultValue = defaultValue;
    }

    #region Public members

    public string Name => _name;

    public string StoreName { get; init; }

    public Func<TSurface, TStored> WriteConverter { get; init; }

    object ISettingCurrentValue.CurrentValue
    {
        get => _currentValue;
        set => _currentValue = value;
    }

    Func<object, object> ISettingDefinition.WriteConverter =>
        WriteConverter == null
            ? null
            : surface => WriteConverter((TSurface)surface);

    object ISettingDefaultValue.DefaultValue
    {
        get => _defaultValue;
        // A non-null value not of type TSurface throws InvalidCastException here.
        set => _defaultValue = (TSurface)value;
    }

    public Func<TStored, TSurface> ReadConverter { get; init; }

    Func<object, object> ISettingDefinition.ReadConverter =>
        ReadConverter == null
            ? null
            : raw => ReadConverter((TStored)Convert.ChangeType(raw, typeof(TStored)));

    public bool FirePropertyChanged { get; init; }

    public object DefaultValue => _defaultValue;

    #endregion
}
