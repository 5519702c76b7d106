/*
 * Serializes a TimeSpan as a JSON string in the invariant "c" format and parses it back the same
 * way. For example, 1 h 30 min is "01:30:00" and 2 days 3 h is "2.03:00:00".
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

#pragma warning disable

namespace TelviDor.WebApi.JsonConverters
{
    public class JsonTimeSpanConverter : JsonConverter<TimeSpan>
    {
        public override TimeSpan Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return TimeSpan.ParseExact(reader.GetString(), "c", CultureInfo.InvariantCulture);
        }

        public override void Write(Utf8JsonWriter writer, TimeSpan value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString("c", CultureInfo.InvariantCulture));
        }
    }
}
