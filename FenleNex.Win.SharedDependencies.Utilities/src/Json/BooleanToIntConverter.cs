/*
 * Maps bool to JSON integers: true is written as 1 and false as 0, and on read only an integer
 * equal to 1 becomes true.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Web;


namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    public class BooleanToIntConverter : JsonConverter
    {
        /// <summary>
        /// Newtonsoft reports integer tokens as long, so this cast works for them, but a string or
        /// boolean token makes it throw.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => (long)reader.Value == 1L;
        public override bool CanConvert(Type objectType) => objectType == typeof(bool);
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue((bool)value == true ? 1 : 0);
    }
}
