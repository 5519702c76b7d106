/*
 * Result of moving guest items between tables. It holds the source and target table ids, the
 * target order id and number, the kitchen data, and the order items that were newly created or
 * updated.
 */
using Telvidor.Application.Contract.Models.Common;

using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class MovingGuestItemsResult
    {
        public int TargetTableId { get; set; }

        public int FromTableId { get; set; }

        public int TargetOrderId { get; set; }

        public string ToOrderNumber { get; set; }

        public IOrderKitchenData OrderKitchenData { get; set; }

        public IEnumerable<IAmOrderItem> NewOrderItems { get; set; }

        public IEnumerable<IAmOrderItem> UpdatedOrderItems { get; set; }
    }
}
