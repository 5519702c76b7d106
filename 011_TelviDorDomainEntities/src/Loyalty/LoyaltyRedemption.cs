using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Domain.Entities.Loyalty
{
    /// <summary>
    /// Points a loyalty provider took for an order. IdempotencyKey keeps a retried request from
    /// redeeming twice.
    /// </summary>
    public class LoyaltyRedemption : BaseEntity
    {
        public int OrderId { get; set; }
        public Order Order { get; set; }
        public LoyaltyProviderType ProviderType { get; set; }
        public string ExternalRedemptionId { get; set; }
        public int PointsRedeemed { get; set; }
        public int RemainingBalance { get; set; }
        public int AmountEquivalent { get; set; }
        public LoyaltyRedemptionStatus Status { get; set; }
        public string IdempotencyKey { get; set; }
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Set when the redemption is reversed and the points go back to the customer.
        /// </summary>
        public string ExternalReversalId { get; set; }
        public string ReversalIdempotencyKey { get; set; }
        public string ReversalReason { get; set; }
        public DateTime? ReversedAt { get; set; }
    }
}
