/*
 * Holds one process-wide set of named settings in memory and saves them as an indented JSON file
 * under the user's application data folder. Callers register each setting with a default value and
 * an optional store key. They then read and write it by its registered name. Values sit in one
 * dictionary keyed by store key, and each definition mirrors its current value. LoadAppSettings
 * must run before any write, because saving needs the file path it sets. Registration, reads and
 * writes share one instance lock, and change events are raised after it is released.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Settings;

using Logging.Interfaces;

using Interfaces;

using System.ComponentModel;

using System.Text.Json;
using System.Text.Json.Serialization;


public partial class JsonSettings : ISettingsProvider, INotifyPropertyChanged
{

    private readonly IAbstractLogger _logger;
    private readonly Dictionary<string, ISettingDefinition> _supportedSettings;
    private readonly Dictionary<string, object> _settings;
    /// <summary>
    /// Created lazily by Instance under _instanceLock, so every caller shares one store.
    /// </summary>
    private static JsonSettings _instance;
    private static readonly object _instanceLock = new object();
    private readonly object _lock = new object();
    private string _appName;
    private string _settingsFilePath;


    /// <summary>
    /// The same options serve Save and LoadSettingsFromFile, so files are written and read through
    /// the same converter.
    /// </summary>
    private static readonly JsonSerializerOptions _serializerOptions = new()
    {
        WriteIndented = true,        
        Converters =
        {
            new ObjectToInferredTypesConverter()
        }
    };

    private JsonSettings()
    {
        _supportedSettings = new Dictionary<string, ISettingDefinition>();
        _settings = new Dictionary<string, object>();
    }

    public static JsonSettings Instance()
    {
        lock (_instanceLock)
        {
            if (_instance == null)
            {
                _instance = new JsonSettings();
            }

            return _instance;
        }
    }

    public void LoadAppSettings(string appName)
    {
        // Repeating the call for the loaded app does nothing. A new app name switches the path and
        // merges that app's file over what is already in memory, because _settings is never
        // cleared: loading "A" then "B" keeps A's keys that B's file lacks.
        if (_appName != null && _appName == appName && _settingsFilePath != null)
        {
            return;
        }

        _appName = appName;

        // Use the app that was firing the code to get the app directory to write the combined setting path into
        _settingsFilePath = GetSettingsFilePath(appName);

        // Save/Load will populate the values for the invoking app
        Load();
    }

    public void Initialize(string appName) => LoadAppSettings(appName);

    /// <summary>
    /// The file sits in the app's folder under the user's application data, for example
    /// %APPDATA%\Ixveno\Settings.json, or ~/.config/Ixveno/Settings.json off Windows.
    /// </summary>
    private static string GetSettingsFilePath(string appName) =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName, "Settings.json");

    private void Load()
    {
        if (File.Exists(_settingsFilePath))
        {
            LoadSettingsFromFile(_settingsFilePath);
        }
    }

    private void Save()
    {
        // Creates the app folder on the first save. The whole dictionary is rewritten each time,
        // not just the changed key.
        Directory.CreateDirectory(Path.GetDirectoryName(_settingsFilePath));
        File.WriteAllText(_settingsFilePath, JsonSerializer.Serialize(_settings, _serializerOptions));
    }

    public void AddSupportedSetting(string name, object defaultValue)
    {
        AddSupportedSetting(name, defaultValue, false, null);
    }

    public void AddSupportedSetting(string name, object defaultValue, bool firePropertyChanged, string storeName)
    {
        var definition = new SettingDefinition<object, object>(name, defaultValue)
        {
            FirePropertyChanged = firePropertyChanged,
            StoreName = storeName
        };

        AddSupportedSetting(definition);
    }

    public void AddSupportedSetting<TSurface, TStored>(SettingDefinition<TSurface, TStored> definition)
    {
        lock (_lock)
        {
            // A duplicate name is ignored, so the first definition registered wins.
            if (_supportedSettings.TryAdd(definition.Name, definition))
            {
                string storeName = definition.StoreName ?? definition.Name;
                // TryAdd keeps a value already read from the file, so the default only fills gaps.
                // Registering after LoadAppSettings therefore gives CurrentValue the stored value,
                // and a second setting sharing a store key keeps the first one's value.
                _settings.TryAdd(storeName, definition.DefaultValue);
                _settings.TryGetValue(storeName, out object currentValue);
                ((ISettingCurrentValue)definition).CurrentValue = currentValue;
            }
        }
    }

    /// <summary>
    /// A removed value reads as the registered default.
    /// </summary>
    public T GetValue<T>(string name)
    {
        lock (_lock)
        {
            // An unregistered name throws KeyNotFoundException from the indexer. The value is
            // converted to T because, after a reload, it is whatever the JSON converter produced
            // for object.
            var definition = _supportedSettings[name];
            return SettingValueConverter.ConvertTo<T>(_settings.TryGetValue(definition.StoreName ?? name, out object value) ? value : definition.DefaultValue);
        }
    }

    public void SetValue<T>(string name, T value)
    {
        ISettingDefinition definition;

        lock (_lock)
        {
            definition = _supportedSettings[name];
            // Stored as the caller's T. Each set saves at once, so a failed write throws after
            // memory has already changed.
            _settings[definition.StoreName ?? name] = value;
            ((ISettingCurrentValue)definition).CurrentValue = value;
            Save();
        }

        // Raised outside the lock, so handlers run without holding it.
        if (definition.FirePropertyChanged)
        {
            OnPropertyChanged(name);
        }
    }

    public void DeleteValue(string name) => RemoveSetting(name);

    public void RemoveSetting(string name)
    {
        bool firePropertyChanged = false;

        lock (_lock)
        {
            // Unknown names and values that are already absent are ignored: there is no save and
            // no event.
            if (_supportedSettings.TryGetValue(name, out ISettingDefinition definition))
            {
                string storeName = definition.StoreName ?? definition.Name;

                if (_settings.Remove(storeName))
                {
                    ((ISettingCurrentValue)definition).CurrentValue = null;
                    Save();
                    firePropertyChanged = definition.FirePropertyChanged;
                }
            }
        }

        if (firePropertyChanged)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    private void LoadSettingsFromFile(string path)
    {
        // Invalid JSON throws out of LoadAppSettings. A file holding only null leaves the settings
        // unchanged.
        var loadedSettings = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(path), _serializerOptions);

        if (loadedSettings != null)
        {
            foreach (var setting in loadedSettings)
            {
                // Merges rather than replaces: file keys overwrite values in memory, and other
                // keys stay.
                _settings[setting.Key] = setting.Value;
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
