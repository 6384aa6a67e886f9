/*
 * Writes a bool through the serializer's normal path with writer indentation turned off, then
 * restores the writer's earlier formatting. During the call, PushValue sets a per-thread flag that
 * makes CanWrite false, so the nested Serialize does not come back into this converter. Both
 * values are restored in reverse order when the using blocks end.
 */
using Newtonsoft.Json;
using System;


namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    public class NoFormattingConverter : JsonConverter
    {
        /// <summary>
        /// Because the flag is ThreadStatic, serializations running on other threads still see
        /// CanWrite as true.
        /// </summary>
        [ThreadStatic]
        private static bool cannotWrite;

        private bool CannotWrite
        {
            get => cannotWrite;
            set => cannotWrite = value;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize(reader, objectType);
        }

        public override bool CanWrite => !this.CannotWrite;

        /// <summary>
        /// With CanRead false, the serializer never calls ReadJson and reads values in its usual
        /// way.
        /// </summary>
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType) => objectType == typeof(bool);
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            using (new PushValue<bool>(true, () => this.CannotWrite, canNotWrite => this.CannotWrite = canNotWrite))
            using (new PushValue<Newtonsoft.Json.Formatting>(Newtonsoft.Json.Formatting.None, () => writer.Formatting, formatting => writer.Formatting = formatting))
            {
                serializer.Serialize(writer, value);
            }
        }
    }
}
