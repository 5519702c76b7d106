/*
 * JSON form of an ingredient as returned by a server; the unit type stays a raw string under
 * "unit_type".
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models;

public class IngredientServerResponse
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("unit_type")]
    public string UnitTypeString { get; set; }

    [JsonProperty("limit")]
    public decimal Limit { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }
}
