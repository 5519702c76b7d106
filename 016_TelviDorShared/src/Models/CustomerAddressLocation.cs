/*
 * JSON latitude and longitude of a customer address, kept as strings, not numbers.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models;

public class CustomerAddressLocation
{
    [JsonProperty("latitude")]
    public string Latitude { get; set; }

    [JsonProperty("longitude")]
    public string Longitude { get; set; }
}
