using System.Text.Json;

namespace FenleNex.Win.SharedDependencies.Utilities.Settings;

/// <summary>
/// Converts a value as a store holds it into the type a reader asks for: the registry gives bool
/// and enum values back as DWord ints, and ObjectToInferredTypesConverter gives long, double,
/// string, bool or JsonElement, with byte[] as base64 text.
/// </summary>
internal static class SettingValueConverter
{
    internal static T ConvertTo<T>(object value) => value switch
    {
        null => default,
        T typed => typed,
        JsonElement element => element.Deserialize<T>(),
        string text when typeof(T) == typeof(byte[]) => (T)(object)Convert.FromBase64String(text),
        _ when typeof(T).IsEnum => (T)Enum.ToObject(typeof(T), value),
        _ => (T)Convert.ChangeType(value, typeof(T))
    };
}
