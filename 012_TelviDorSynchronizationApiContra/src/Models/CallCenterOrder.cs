/*
 * Flat order record: identifiers, customer phone and address, total, a raw integer status code,
 * creation time and a nested courier.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CallCenterOrder
    {
        public int OrderId { get; set; }
        public string OrderNumber { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public string CustomerAddress { get; set; }
        public decimal Total { get; set; }
        public int OrderStatus { get; set; }
        public DateTime OrderCreatedAt { get; set; }
        public CourierDto Courier { get; set; }
    }
}
