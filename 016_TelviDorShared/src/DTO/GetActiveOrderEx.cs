/*
 * Describes an active order on top of the shared order base fields. It adds readiness, order type,
 * optional customer and delivery details, aggregator stage and an external order id.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO
{
    public class GetActiveOrderEx : OrderBaseDTO
    {
        public bool IsReady { get; set; } = false;
        public OrderType OrderType { get; set; }
        /// <summary>
        /// Stays null unless set.
        /// </summary>
        public GetCustomerOrderData Customer { get; set; } = null;
        public GetDeliveryOrderData DeliveryData { get; set; } = null;
        public DeliveryAggregatorStageDto DeliveryAggregator { get; set; }
        public string ExternalOrderId { get; set; }
    }

    public class GetCustomerOrderData
    {
        public GetCustomerOrderData(string phoneNumber)
        {
            PhoneNumber = phoneNumber;
        }
        public string PhoneNumber { get; set; }
    }

    public class GetDeliveryOrderData
    {
        public string Address { get; set; }
        public int? CourierId { get; set; }
        public string CourierName { get; set; }
        /// <summary>
        /// Non-nullable, so an unset price reads as 0.
        /// </summary>
        public decimal DeliveryPrice { get; set; }
    }
}
