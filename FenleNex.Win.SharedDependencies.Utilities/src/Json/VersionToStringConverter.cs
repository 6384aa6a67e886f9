/*
 * Writes Version values as their dotted string and parses them back with the Version string
 * constructor.
 */
using Newtonsoft.Json;
using System;


namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    /// <summary>
    /// JSON Converter for converting Version String to Version
    /// </summary>
    public class VersionToStringConverter : JsonConverter
    {
        /// <summary>
        /// The text must have two to four numeric parts, such as "1.2.3"; anything else makes the
        /// constructor throw.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => new Version(reader.Value.ToString());
        public override bool CanConvert(Type objectType) => objectType == typeof(Version);
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((Version)value).ToString());
    }
}
