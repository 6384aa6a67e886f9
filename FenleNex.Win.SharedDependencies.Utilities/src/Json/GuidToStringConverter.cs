/*
 * Writes Guid values as upper-case strings and parses them back with the Guid string constructor.
 */
using Newtonsoft.Json;
using System;



namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    public class GuidToStringConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => new Guid(reader.Value.ToString());
        /// <summary>
        /// ToString gives the hyphenated form, which ToUpper turns upper-case; reading accepts
        /// either case.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(value.ToString().ToUpper());
        public override bool CanConvert(Type objectType) => objectType == typeof(Guid);
    }
}
