/*
 * Carries one call-center order, extending OrderBaseDTO with customer contact, food point,
 * courier, delivery window, order type and delivery price fields.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;

namespace TelviDor.Shared.DTO
{
    public class CallCenterOrderDTO :OrderBaseDTO
    {
        public string CustomerAddress { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public int ArticulId { get; set; }
        public int FoodPointId { get; set; }
        public string FoodPointTitle { get; set; }
        public OrderStatus OrderStatus { get; set; }
        /// <summary>
        /// Nullable, so an order can exist with no courier; CourierName is a separate string and is
        /// not derived from this id.
        /// </summary>
        public int? CourierId { get; set; }

        public string CourierName { get; set; }
        public System.DateTime DeliverStart { get; set; }
        public System.DateTime DeliverEnd { get; set; }
        public OrderType OrderType { get; set; }
        public decimal DeliveryPrice { get; set; }

        public bool AutoCompleteOrder { get; set; }
    }
}
