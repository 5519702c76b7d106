using System.Collections.Generic;
using TelviDor.Shared.DTO;

namespace TelviDor.Shared.Events
{
    /// <summary>
    /// Kitchen notice that several orders were merged into KitchenOrder.
    /// </summary>
    public class KitchenTableUnionedEvent
    {
        public IEnumerable<int> UnionedOrdersIdList { get; set; }
        public KitchenUIOrder KitchenOrder { get; set; }
        /// <summary>
        /// Items which will be sent to the kitchen
        /// </summary>
        public IEnumerable<OrderedProductDto> KitchenItems { get; set; }
    }
}
