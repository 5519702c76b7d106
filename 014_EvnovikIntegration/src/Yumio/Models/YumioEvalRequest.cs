/*
 * Body for a Yumio delivery estimate: the destination's latitude, longitude and street, sent as
 * strings under the lowercase JSON names from the Newtonsoft attributes.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Evnovik.Integration.Yumio.Models
{
    public class YumioEvalRequest
    {
        public YumiooEvalAddressDto AddressTo { get; set; } = new();
    }

    public class YumiooEvalAddressDto
    {
        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }
    }
}
