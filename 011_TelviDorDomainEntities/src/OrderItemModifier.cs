/*
 * Stores one modifier applied to an order line: the product added as the modifier, the modifier
 * group and category it came from (both optional), its unit price, quantity, stored total and free
 * quantity. Money and quantity values are stored as decimal(16, 5). Two unmapped properties work
 * out the part the customer pays for by taking the free quantity off the amount.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class OrderItemModifier : BaseEntity
    {
        public int OrderItemId { get; set; }
        public OrderItem OrderItem { get; set; }

        public int ModifierProductId { get; set; }
        public Product ModifierProduct { get; set; }

        public int? ProductModifierGroupId { get; set; }
        public ProductModifierGroup ProductModifierGroup { get; set; }

        public int? ModifierCategoryId { get; set; }
        public ProductCategory ModifierCategory { get; set; }

        public bool HideAmount { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Amount { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Total { get; set; }

        /// <summary>
        /// The free quantity is taken off Amount before pricing, and the result never drops below
        /// zero. With Amount 3, FreeAmount 1 and Price 2, ChargedAmount is 2 and ChargedTotal is 4.
        /// With FreeAmount 5 against Amount 3, both are 0.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal FreeAmount { get; set; }

        public bool WasDefault { get; set; }

        public bool HideOnPrint { get; set; }
        /// <summary>
        /// Количество за которое надо заплатить.
        /// </summary>
        [NotMapped]
        public decimal ChargedAmount => Math.Max(0, Amount - FreeAmount); // Платные модификаторы

        /// <summary>
        /// Сумма, которую надо заплатить.
        /// </summary>
        [NotMapped]
        public decimal ChargedTotal => ChargedAmount * Price; // Платные модификаторы

        /// <summary>
        /// Each new instance gets a fresh Guid here unless a caller assigns one.
        /// </summary>
        public Guid SyncId { get; set; } = Guid.NewGuid();
    }
}
