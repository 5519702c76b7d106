/*
 * Defines a holder for a call-center order id, and the input shape for creating or updating a
 * worker's personal order. That shape carries totals, discount values, the creating and closing
 * worker ids and its CreateWorkerPersonalOrderItemDto lines.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ClosedCallCenterOrder
    {
        public int CallCenterOrderId { get; set; }
    }
    public class CreateUpdateWorkerPersonalOrderDto
    {
        public int Id { get; set; }
        public decimal Total { get; set; }
        public int? WorkerCreatedId { get; set; }
        public int? WorkerClosedId { get; set; }
        public string CompId { get; set; }
        public string Comment { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal DiscountPercent { get; set; }
        public int WorkerArticulId { get; set; }
        public IEnumerable<CreateWorkerPersonalOrderItemDto> Items { get; set; }
    }
}
