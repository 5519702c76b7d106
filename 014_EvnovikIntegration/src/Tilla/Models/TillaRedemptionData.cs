/*
 * Redemption result: the id of the new redemption, points taken, balance left, business and
 * customer.
 */
using Newtonsoft.Json;

namespace Evnovik.Integration.Tilla.Models;

public class TillaRedemptionData
{
    [JsonProperty("redemptionId")]
    public string? RedemptionId { get; set; }

    /// <summary>
    /// If the numeric fields are absent from the JSON, they read as 0 rather than null.
    /// </summary>
    [JsonProperty("pointsRedeemed")]
    public int PointsRedeemed { get; set; }

    [JsonProperty("remainingBalance")]
    public int RemainingBalance { get; set; }

    [JsonProperty("business")]
    public TillaBusiness? Business { get; set; }

    [JsonProperty("customer")]
    public TillaCustomer? Customer { get; set; }
}
