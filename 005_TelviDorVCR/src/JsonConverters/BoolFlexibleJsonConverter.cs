/*
 * Reads a bool from JSON true or false, from the strings "true", "false", "1" or "0" in any case
 * and with surrounding spaces trimmed, or from an integer. Any other input raises JsonException.
 * Writes bools as the numbers 1 and 0.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelviDor.VCR.JsonConverters
{
    public class BoolFlexibleJsonConverter : JsonConverter<bool>
    {
        public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.True) return true;
            if (reader.TokenType == JsonTokenType.False) return false;
            if (reader.TokenType == JsonTokenType.String)
            {
                var s = reader.GetString()?.Trim().ToLowerInvariant();
                // For example, " TRUE " trims and lowercases to "true" and reads as true. The
                // strings "yes" and "2" fall through to the throw.
                if (s is "true" or "1") return true;
                if (s is "false" or "0") return false;
                throw new JsonException($"Cannot convert '{s}' to bool.");
            }
            if (reader.TokenType == JsonTokenType.Number)
            {
                // Any integer other than 1 reads as false, so 2 and -1 both give false. The value
                // 1.5 fails TryGetInt32 and throws.
                if (reader.TryGetInt32(out var v)) return v == 1;
                throw new JsonException($"Number value is not convertible to bool.");
            }
            throw new JsonException($"Unexpected token {reader.TokenType} for bool.");
        }

        public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
            => writer.WriteNumberValue(value ? 1 : 0);
    }
}
