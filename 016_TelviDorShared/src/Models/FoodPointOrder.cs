/*
 * Bundles an Order entity with the food point id, customer contact, and the item lines removed
 * from or updated in it.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    public class FoodPointOrder
    {
        public string CustomerAddress { get; set; }

        public string CustomerPhoneNumber { get; set; }
        public Order Order { get; set; }
        public int FoodPointId { get; set; }

        public IEnumerable<OrderItemBase> RemovedOrderItems { get; set; }

        public IEnumerable<OrderItemBase> UpdatedOrderItems { get; set; }


    }
}
