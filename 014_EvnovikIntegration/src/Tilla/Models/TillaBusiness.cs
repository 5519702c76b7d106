using Newtonsoft.Json;

namespace Evnovik.Integration.Tilla.Models;

/// <summary>
/// The merchant's business as the loyalty service names it.
/// </summary>
public class TillaBusiness
{
    [JsonProperty("id")]
    public string? Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }
}
