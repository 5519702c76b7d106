/*
 * Plain data holders for one batch of order-item changes (new, updated and removed items) plus a
 * lookup of product details keyed by integer. A product may be a combo that lists its component
 * ids with counts. The types only store what their constructors receive; the only computed member
 * is the emptiness check on the change batch.
 */
using TelviDor.Domain.Entities;

using System.Collections.Generic;
using System.Linq;

namespace Telvidor.Application.Services
{
    internal class UpdatedOrderItemData
    {
        /// <summary>
        /// Stores the given sequences by reference, with no copying or null checks, so later
        /// changes to the caller's collections are visible here.
        /// </summary>
        public UpdatedOrderItemData(
            IEnumerable<OrderItem> newOrderItems,
            IEnumerable<OrderItem> updatedOrderItems,
            IEnumerable<RemovedOrderItem> removedOrderItems,
            Dictionary<int, ProductSelectDto> usedProducts)
        {
            UpdatedOrderItems = updatedOrderItems;
            NewOrderItems = newOrderItems;
            RemovedOrderItems = removedOrderItems;
            UsedProducts = usedProducts;
        }
        public IEnumerable<OrderItem> UpdatedOrderItems { get; set; }
        public IEnumerable<OrderItem> NewOrderItems { get; set; }
        public IEnumerable<RemovedOrderItem> RemovedOrderItems { get; set; }
        public Dictionary<int, ProductSelectDto> UsedProducts { get; set; }

        /// <summary>
        /// True when at least one of the three change lists is non-null and has an element, so null
        /// counts as empty. UsedProducts is ignored, so a batch holding only product entries reads
        /// as empty.
        /// </summary>
        public bool CollectionContainsAnyItems =>
            (NewOrderItems != null && NewOrderItems.Any()) ||
            (UpdatedOrderItems != null && UpdatedOrderItems.Any()) ||
            (RemovedOrderItems != null && RemovedOrderItems.Any());
    }

    internal class ProductSelectDto
    {
        public ProductSelectDto(
            int id,
            string name,
            PrintProductPropertyItem printProductPropertyItem,
            bool isCombo,
            IEnumerable<ComboIdAndCount> comboItems
        )
        {
            Id = id;
            Name = name;
            PrintProductPropertyItem = printProductPropertyItem;
            IsCombo = isCombo;
            ComboItems = comboItems;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public PrintProductPropertyItem PrintProductPropertyItem { get; set; }
        public bool IsCombo { get; set; }
        public IEnumerable<ComboIdAndCount> ComboItems { get; set; }
    }

    internal class ComboIdAndCount
    {
        public ComboIdAndCount(
            int comboId,
            decimal count
        )
        {
            ComboId = comboId;
            Count = count;
        }
        public int ComboId { get; set; }
        /// <summary>
        /// Count is a decimal, so a combo part can have a fractional quantity such as 0.5.
        /// </summary>
        public decimal Count { get; set; }
    }
}
