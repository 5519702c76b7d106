/*
 * EF Core value converter that stores a sequence of ints as JSON array text, for example [1, 2, 3]
 * as "[1,2,3]", with null kept as null.
 */
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace TelviDor.Infrastructure.Converters
{
    public class IntIEnumerableToJsonConverter : ValueConverter<IEnumerable<int>, string>
    {
        public IntIEnumerableToJsonConverter() : base(v => Serialize(v), v => Deserialize(v), null) { }

        private static string Serialize(IEnumerable<int> v)
        {
            if (v == null)
            {
                return null;
            }

            return System.Text.Json.JsonSerializer.Serialize(v);
        }

        private static IEnumerable<int> Deserialize(string v)
        {
            // Empty or whitespace text reads back as null rather than an empty sequence, matching
            // how a null sequence is written.
            if (string.IsNullOrWhiteSpace(v))
            {
                return default;
            }
            return JsonSerializer.Deserialize<IEnumerable<int>>(v);
        }
    }
}
