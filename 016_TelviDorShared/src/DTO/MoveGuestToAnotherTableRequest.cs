/*
 * Request to move order items from one table's order to another table, plus an event naming the
 * source and target tables.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class MoveGuestToAnotherTableRequest
    {
        public int FromTableOrderId { get; set; }
        public int FromTableId { get; set; }
        public int ToTableId { get; set; }
        public int WorkerId { get; set; }
        public IEnumerable<OrderitemDto> OrderItems { get; set; }
    }

    public class OrderItemsMovingEvent
    {
        public int TargetTableId { get; set; }
        public int FromTableId { get; set; }
    }
}
