/*
 * Reversal input; only Reason carries an explicit JSON key name.
 */
using Newtonsoft.Json;

namespace Evnovik.Integration.Tilla.Models;

public class TillaReversalRequest
{
    [JsonProperty("reason")]
    public string? Reason { get; set; }

    public string? IdempotencyKey { get; set; }
}
