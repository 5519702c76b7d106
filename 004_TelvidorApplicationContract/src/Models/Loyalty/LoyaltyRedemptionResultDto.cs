/*
 * Two plain DTOs for loyalty points: the outcome of a redemption and the result of a customer
 * lookup. Point values are ints.
 */
namespace Telvidor.Application.Contract.Models.Loyalty
{
    public class LoyaltyRedemptionResultDto
    {
        public string RedemptionId { get; set; }
        public int PointsRedeemed { get; set; }
        public int RemainingBalance { get; set; }
    }

    public class LoyaltyLookupDto
    {
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public int AvailablePoints { get; set; }
    }
}
