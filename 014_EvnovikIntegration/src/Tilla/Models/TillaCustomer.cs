/*
 * Customer profile embedded in lookup, redemption and reversal results. It holds the current point
 * balance and lifetime totals.
 */
using Newtonsoft.Json;

namespace Evnovik.Integration.Tilla.Models;

public class TillaCustomer
{
    [JsonProperty("id")]
    public string? Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    /// <summary>
    /// If a point field is absent from the JSON, it deserializes as 0.
    /// </summary>
    [JsonProperty("availablePoints")]
    public int AvailablePoints { get; set; }

    [JsonProperty("lifetimeEarned")]
    public int LifetimeEarned { get; set; }

    [JsonProperty("lifetimeRedeemed")]
    public int LifetimeRedeemed { get; set; }
}
