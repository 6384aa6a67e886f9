/*
 * Declares a settings provider that raises PropertyChanged. It registers supported settings by
 * name with a default or from a typed definition, and gets, sets and deletes values by name.
 */
using System.ComponentModel;

namespace FenleNex.Win.SharedDependencies.Utilities.Settings.Interfaces
{
    public interface ISettingsProvider : INotifyPropertyChanged
    {
        void Initialize(string appName);
        void AddSupportedSetting(string name, object defaultValue);
        /// <summary>
        /// storeName is null when omitted.
        /// </summary>
        void AddSupportedSetting(string name, object defaultValue, bool firePropertyChanged, string storeName = null);
        void AddSupportedSetting<TSurface, TStored>(SettingDefinition<TSurface, TStored> definition);
        T GetValue<T>(string name);
        void SetValue<T>(string name, T value);
        void DeleteValue(string name);
    }
}
