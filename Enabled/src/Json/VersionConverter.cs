/*
 * Converts System.Version to and from a JSON string such as "26.2.0", and null maps to JSON null
 * in both directions. Any other token, such as the number 26, throws, as does a string that
 * Version.Parse rejects.
 */
using System;
using Newtonsoft.Json;

namespace Enabled.Json;

public class VersionConverter : JsonConverter<Version>
{
    public override Version ReadJson(JsonReader reader, Type objectType, Version existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        if (reader.TokenType == JsonToken.String)
        {
            return Version.Parse(reader.Value.ToString());
        }

        throw new JsonSerializationException($"Unexpected token type: {reader.TokenType}");
    }

    public override void WriteJson(JsonWriter writer, Version value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        writer.WriteValue(value.ToString());
    }
}
