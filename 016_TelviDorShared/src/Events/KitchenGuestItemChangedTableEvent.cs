/*
 * Kitchen event payload: the order the items came from, the kitchen order view, and two item
 * lists, one of moved items and one of new items.
 */
using System.Collections.Generic;
using TelviDor.Shared.DTO;

namespace TelviDor.Shared.Events
{
    public class KitchenGuestItemChangedTableEvent
    {
        public int FromOrderId { get; set; }
        
        public KitchenUIOrder KitchenOrder { get; set; }
        public IEnumerable<OrderedProductItemDto> MovedOrderItems { get; set; }
        public IEnumerable<OrderedProductItemDto> NewOrderItems { get; set; }
    }
}
