/*
 * Shapes order change data. OrderedProductDto extends OrderBaseDTO with closing time, table, order
 * type, kitchen comment and three lists that separate updated, removed and newly created lines.
 * KDSOrderItemDto describes one line with its state, removed state, optional image and modifiers.
 * Each modifier is a KDSModifierOrderItemDto built through its only constructor.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class OrderedProductDto : OrderBaseDTO
    {
        public DateTime ClosedAt { get; set; }
        public bool IsNewOrder { get; set; }
        public string TableNumber { get; set; }
        public OrderType OrderType { get; set; }
        public bool IsPersonalWorkerOrder { get; set; }
        public bool IsYandex { get; set; }
        public string KitchenComment { get; set; }

        /// <summary>
        /// All three lists share one item type, so an item's meaning comes from the list that holds
        /// it. Each list has no default and stays null when unset.
        /// </summary>
        public IEnumerable<OrderedProductItemDto> UpdatedOrderItems { get; set; }
        public IEnumerable<OrderedProductItemDto> RemovedOrderItems { get; set; }
        public IEnumerable<OrderedProductItemDto> NewCreatedItems { get; set; }
    }


    public class KDSOrderItemDto
    {
        public string Comment { get; set; }
        public int GroupNumber { get; set; }
        public int OrderId { get; set; }
        public DateTime Created { get; set; }
        public int OrderItemId { get; set; }
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public decimal Count { get; set; }
        public string Image { get; set; }
        public OrderItemState State { get; set; }
        public RemovedOrderItemState RemovedState { get; set; }
        public bool HasImage { get; set; }
        public IEnumerable<KDSModifierOrderItemDto> Modifiers { get; set; }
    }

    public class KDSModifierOrderItemDto
    {
        /// <summary>
        /// As the only constructor, it makes every instance be created with all four values.
        /// HideIfDefault is stored as given, and nothing here acts on it.
        /// </summary>
        public KDSModifierOrderItemDto(int productModifierId, string name, decimal amount, bool hideIfDefault)
        {
            ProductModifierId = productModifierId;
            Name = name;
            Amount = amount;
            HideIfDefault = hideIfDefault;
        }
        public int ProductModifierId { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public bool HideIfDefault { get; set; }
    }
}
