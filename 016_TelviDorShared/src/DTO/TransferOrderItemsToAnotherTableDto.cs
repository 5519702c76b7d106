/*
 * Moves a decimal quantity of one product to a target order and table, together with the labels to
 * move.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class TransferOrderItemsToAnotherTableDto
    {
        public int ToOrderId { get; set; }
        public int ToTableId { get; set; }
        public decimal QuantityToMove { get; set; }
        public int ProductId { get; set; }

        public IEnumerable<string> Labels { get; set; }
    }
}
