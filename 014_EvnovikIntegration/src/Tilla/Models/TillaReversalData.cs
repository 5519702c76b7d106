using Newtonsoft.Json;

namespace Evnovik.Integration.Tilla.Models;

/// <summary>
/// Reversal result: ties a new reversal id to the original redemption id. It also reports restored
/// points and the balance afterwards.
/// </summary>
public class TillaReversalData
{
    [JsonProperty("reversalId")]
    public string? ReversalId { get; set; }

    [JsonProperty("redemptionId")]
    public string? RedemptionId { get; set; }

    /// <summary>
    /// If absent from the JSON, the counts read as 0, which cannot be told apart from a real zero.
    /// </summary>
    [JsonProperty("pointsRestored")]
    public int PointsRestored { get; set; }

    [JsonProperty("balanceAfter")]
    public int BalanceAfter { get; set; }

    [JsonProperty("business")]
    public TillaBusiness? Business { get; set; }

    [JsonProperty("customer")]
    public TillaCustomer? Customer { get; set; }
}
