/*
 * Summarizes a payment for a worker's order: worker and order identifiers, total, discount values
 * and the PaymentOrderItemDto lines it covers.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class DorroRaWorkerOrderPaymentDto
    {
        public int WorkerId { get; set; }
        public decimal Total { get; set; }
        public int OrderId { get; set; }
        public string OrderNumber { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal DiscountPercent { get; set; }
        public IEnumerable<PaymentOrderItemDto> PaymentOrderItemDtos { get; set; }
    }
}
