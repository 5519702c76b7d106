/*
 * Carries a delivery aggregator type together with whether the products are paid, comments toward
 * the destination and the origin, and a payment type string, all set through the one constructor.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class DeliveryAggregatorDto
    {
        public DeliveryAggregatorDto(DeliveryAggregatorType deliveryAggregatorType, 
                                     bool productPaid,
                                     string commentToDestination,
                                     string commentToOrigin,
                                     string paymentType)
        {
            ProductPaid = productPaid;
            CommentToDestination = commentToDestination;
            CommentToOrigin = commentToOrigin;
            PaymentType = paymentType;
            // Type is assigned last even though it is the first parameter; each assignment is
            // independent, so the order has no effect.
            Type = deliveryAggregatorType;
        }

        public DeliveryAggregatorType Type { get; set; }
        public bool ProductPaid { get; set; }
        public string CommentToDestination { get; set; }
        public string CommentToOrigin { get; set; }
        public string PaymentType { get; set; }
    }
}
