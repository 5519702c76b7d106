/*
 * Kitchen event payload listing the item ids removed from one order.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.Events
{
    public class KitchenOrderItemRemovedAfterSplittedGuestEvent
    {
        public int OrderId { get; set; }
        public IEnumerable< int > OrderItemsIdList { get; set; }
    }
}
