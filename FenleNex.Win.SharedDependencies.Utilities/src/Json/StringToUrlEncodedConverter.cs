/*
 * URL-encodes strings when writing JSON and decodes them when reading. It uses WebUtility, so a
 * space is written as '+' and reserved characters become percent escapes.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Web;


namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    public class StringToUrlEncodedConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(string);
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(WebUtility.UrlEncode(value.ToString()));
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => WebUtility.UrlDecode(reader.Value.ToString());
    }
}
