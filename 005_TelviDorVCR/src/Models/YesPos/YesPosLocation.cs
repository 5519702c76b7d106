/*
 * Sale coordinates, held as single-precision floats under Latitude and Longitude.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosLocation
    {
        [JsonProperty("Latitude")]
        public float Latitude { get; set; }

        [JsonProperty("Longitude")]
        public float Longitude { get; set; }
    }
}
