using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities.Loyalty
{
    /// <summary>
    /// Order types that earn and redeem loyalty points. If empty, ALL order types are allowed.
    /// </summary>
    public class LoyaltyAllowedOrderType : BaseEntity
    {
        public OrderType OrderType { get; set; }
    }
}
