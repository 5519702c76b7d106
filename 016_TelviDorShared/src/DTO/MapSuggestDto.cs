/*
 * Defines geocoding shapes. GeoResult is a plain point with title, subtitle, precision and lower
 * and upper coordinate arrays. MapSuggestDto and its item classes mirror a suggest response in
 * JSON. Their JsonProperty attributes bind lowercase or snake_case keys to PascalCase properties,
 * so renaming a property keeps the wire format, but editing an attribute string changes it. Nested
 * text fields arrive as objects with a text key, which is why the small wrapper classes exist.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public sealed class GeoResult
    {
        /// <summary>
        /// Lets a serializer create the object and then set its properties.
        /// </summary>
        public GeoResult() { }

        public GeoResult(
            double lon,
            double lat,
            string title,
            string subtitle,
            string precision,
            double[] lower,
            double[] upper)
        {
            Lon = lon;
            Lat = lat;
            Title = title;
            Subtitle = subtitle;
            Precision = precision;
            Lower = lower;
            Upper = upper;
        }
        public double Lon { get; set; }
        public double Lat { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Precision { get; set; }
        /// <summary>
        /// Both arrays are stored as passed in; their length is not checked.
        /// </summary>
        public double[] Lower { get; set; }
        public double[] Upper { get; set; }
    }

    public class MapSuggestDto
    {
        [JsonProperty("results")]
        public List<YandexSuggestItem> Results { get; set; }
    }

    public sealed class YandexSuggestItem
    {
        [JsonProperty("title")] public YTitle Title { get; set; }
        [JsonProperty("subtitle")] public YSubtitle Subtitle { get; set; }
        [JsonProperty("text")] public string Text { get; set; }
        [JsonProperty("address")] public YAddress Address { get; set; }
        [JsonProperty("uri")] public string Uri { get; set; }
        [JsonProperty("distance")] public YDistance Distance { get; set; }
    }
    public sealed class YTitle { [JsonProperty("text")] public string Text { get; set; } }
    public sealed class YSubtitle { [JsonProperty("text")] public string Text { get; set; } }
    public sealed class YAddress { [JsonProperty("formatted_address")] public string FormattedAddress { get; set; } }
    public sealed class YDistance { [JsonProperty("text")] public string Text { get; set; } }
}
