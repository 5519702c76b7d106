/*
 * EF Core value converter that stores a sequence of strings as JSON array text, for example a and
 * b as ["a","b"], with null kept as null both ways.
 */
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace TelviDor.Infrastructure.Converters
{
    public class StringEnumerableToJsonConverter : ValueConverter<IEnumerable<string>, string>
    {
        public StringEnumerableToJsonConverter() : base(
            v => Serialize(v),
            v => Deserialize(v),
            null)
        { }

        private static string Serialize(IEnumerable<string> v)
        {
            if (v == null)
            {
                return null;
            }

            return JsonSerializer.Serialize(v);
        }

        private static IEnumerable<string> Deserialize(string v)
        {
            // Blank text is not valid JSON, so it maps to null here instead of reaching the
            // deserializer, which would throw.
            if (string.IsNullOrWhiteSpace(v))
            {
                return default;
            }
            return JsonSerializer.Deserialize<IEnumerable<string>>(v);
        }
    }
}
