/*
 * Redemption input; the idempotency key lets a repeated request be recognized as the same
 * redemption.
 */
namespace Evnovik.Integration.Tilla.Models;

public class TillaRedemptionRequest
{
    public string? MerchantInn { get; set; }
    public TillaCustomerIdentifier? Customer { get; set; }
    public int PointsToRedeem { get; set; }
    public string? IdempotencyKey { get; set; }
}
