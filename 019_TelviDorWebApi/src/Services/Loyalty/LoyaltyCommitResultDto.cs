/*
 * Mutable result holder for a loyalty commit: transaction id, redeemed amount, new balance.
 */
namespace TelviDor.WebApi.Services.Loyalty;

public class LoyaltyCommitResultDto
{
    public long TransactionId { get; set; }
    public decimal AmountRedeemed { get; set; }
    public decimal NewBalance { get; set; }
}
