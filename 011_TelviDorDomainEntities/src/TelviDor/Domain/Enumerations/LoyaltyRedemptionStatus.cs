/*
 * Redemption states; Success is an alias for Redeemed and equals 0.
 */
namespace TelviDor.Domain.Enumerations
{
    public enum LoyaltyRedemptionStatus
    {
        Redeemed = 0,
        Confirmed = 1,
        Reversed = 2,
        Success = Redeemed,
    }
}
