/*
 * Converts between backslash-separated paths in objects and slash-separated paths with a leading
 * slash in JSON.
 */
using Newtonsoft.Json;
using System;


namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    /// <summary>
    /// JsonConverter for converting Os Paths to Uri
    /// </summary>
    public class PathToUriConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(string);
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            => reader.Value.ToString().TrimStart('/').Replace('/', '\\');

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writing reverses it: "dir\a.txt" becomes "/dir/a.txt", with one slash always
            // prefixed.
            var path = value.ToString().Replace('\\', '/');
            writer.WriteValue(new string(new char[1] { '/' }) + path);
        }
    }
}
