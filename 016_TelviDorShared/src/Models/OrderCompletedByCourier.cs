/*
 * JSON completion notice for an order: the "id" field holds the articul id, plus completion time
 * and coordinates as strings.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models;

public class OrderCompletedByCourier
{
    [JsonProperty("id")]
    public int OrderArticulId { get; set; }

    [JsonProperty("completed_time")]
    public DateTime DeliverEnd { get; set; }

    [JsonProperty("latitude")]
    public string Latitude { get; set; }

    [JsonProperty("longitude")]
    public string Longitude { get; set; }

    /// <summary>
    /// "location_force_update" maps to UpdateLocation.
    /// </summary>
    [JsonProperty("location_force_update")]
    public bool UpdateLocation { get; set; }
}
