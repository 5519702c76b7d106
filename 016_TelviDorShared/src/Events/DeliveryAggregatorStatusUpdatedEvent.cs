/*
 * Event payload pairing an order id with an integer stage, both set by the constructor and
 * settable afterwards.
 */
namespace TelviDor.Shared.Events
{
    public class DeliveryAggregatorStatusUpdatedEvent
    {
        public DeliveryAggregatorStatusUpdatedEvent(int orderId, int stage)
        {
            OrderId = orderId;
            Stage = stage;
        }

        public int OrderId { get; set; }
        public int Stage { get; set; }
    }
}
