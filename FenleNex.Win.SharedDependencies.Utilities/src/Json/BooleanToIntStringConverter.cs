/*
 * Maps bool to the JSON strings "1" and "0"; on read, only a token whose text is exactly "1"
 * becomes true.
 */
using Newtonsoft.Json;
using System;


namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    public class BooleanToIntStringConverter : JsonConverter
    {
        /// <summary>
        /// The check compares the token's text, so an integer token 1 also reads as true, and
        /// anything else reads as false.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => reader.Value.ToString() == new string(new char[1]
        {
      '1'
        });
        public override bool CanConvert(Type objectType) => objectType == typeof(bool);
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue((bool)value == false ? new string(new char[1]
        {
      '0'
        }) : new string(new char[1] { '1' }));
    }
}
