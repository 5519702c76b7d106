/*
 * Mutable result holder for a loyalty rollback with two decimal amounts.
 */
namespace TelviDor.WebApi.Services.Loyalty;

public class LoyaltyRollbackResultDto
{
    public decimal ReleasedPoints { get; set; }
    public decimal AvailableBalance { get; set; }
}
