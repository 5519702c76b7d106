/*
 * Extends OrderBaseDTO with table, guest, waiter, contact and order type data. Its own OrderStatus
 * property sits alongside the inherited Status, and nothing here keeps the two equal.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO
{
    public class RestoredOrder: OrderBaseDTO
    {
        public int TableModelId { get; set; }
        public int GuestCount { get; set; }
        public int WaiterId { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public int ArticulId { get; set; }
        public OrderStatus OrderStatus { get; set; }
        public bool IsReady { get; set; }
        public OrderType OrderType { get; set; }
    }
}
