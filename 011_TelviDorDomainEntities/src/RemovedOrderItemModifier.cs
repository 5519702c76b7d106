/*
 * Stores a snapshot of a modifier that belonged to a removed order item: its product, group,
 * category, pricing and print flags. The factory copies these values from an OrderItemModifier,
 * and the caller must then set the link to the owning RemovedOrderItem. Charged amount and charged
 * total are computed on read and are not stored.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace TelviDor.Domain.Entities
{
    public class RemovedOrderItemModifier : BaseEntity
    {
        public int RemovedOrderItemId { get; set; }
        public RemovedOrderItem RemovedOrderItem { get; set; }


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

        [Column(TypeName = "decimal(16, 5)")]
        public decimal FreeAmount { get; set; }

        public bool WasDefault { get; set; }

        public bool HideOnPrint { get; set; }

        /// <summary>
        /// Free units are subtracted and the result is floored at zero, so Amount 3 with FreeAmount
        /// 1 gives 2, and Amount 1 with FreeAmount 2 gives 0.
        /// </summary>
        [NotMapped]
        public decimal ChargedAmount => Math.Max(decimal.Zero, Amount - FreeAmount);

        /// <summary>
        /// Price times the charged units, so 2 × 1.50 gives 3.00; this is separate from the stored
        /// Total, which is copied unchanged.
        /// </summary>
        [NotMapped]
        public decimal ChargedTotal => ChargedAmount * Price;

        /// <summary>
        /// Copies plain values only, so RemovedOrderItemId and the navigation properties keep their
        /// defaults.
        /// </summary>
        public static RemovedOrderItemModifier FromOrderItemModifier(OrderItemModifier modifier)
        {
            return new RemovedOrderItemModifier()
            {
                ModifierProductId = modifier.ModifierProductId,
                ProductModifierGroupId = modifier.ProductModifierGroupId,
                ModifierCategoryId = modifier.ModifierCategoryId,

                HideAmount = modifier.HideAmount,
                Price = modifier.Price,
                Amount = modifier.Amount,
                Total = modifier.Total,
                FreeAmount = modifier.FreeAmount,
                WasDefault = modifier.WasDefault,
                HideOnPrint = modifier.HideOnPrint,
            };
        }
        /// <summary>
        /// Each new instance gets a fresh Guid, including every copy the factory builds.
        /// </summary>
        public Guid SyncId { get; set; } = Guid.NewGuid();
    }
}
