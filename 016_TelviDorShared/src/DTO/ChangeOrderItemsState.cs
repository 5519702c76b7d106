/*
 * Pairs a list of order item ids with the single OrderItemState they share.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Shared.DTO
{
    public class ChangeOrderItemsState
    {
        public IEnumerable<int> OrderItemsListId { get; set; }
        public OrderItemState State { get; set; }
    }
}
