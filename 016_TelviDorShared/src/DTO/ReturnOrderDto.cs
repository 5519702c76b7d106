/*
 * Describes a return of order items with a reason, a warehouse flag and a payment method; each
 * item pairs a product id with a decimal quantity.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ReturnOrderDto
    {
        public int OrderId { get; set; }
        public string Reason { get; set; }
        public bool ReturnToWarehouse { get; set; }
        public int PaymentMethodId { get; set; }
        public IEnumerable<ReturnOrderItemDto> Items { get; set; }
    }

    public class ReturnOrderItemDto
    {
        /// <summary>
        /// The parameterless constructor allows deserialization, and the second constructor sets
        /// both fields at once.
        /// </summary>
        public ReturnOrderItemDto() { }

        public ReturnOrderItemDto(int productId, decimal qty)
        {
            ProductId = productId;
            Qty = qty;
        }

        public int ProductId { get; set; }
        public decimal Qty { get; set; }
    }
}
