/*
 * Entity for a modifier chosen on a pre-order line. It stores the unit price, the chosen amount
 * and a free amount. Two unmapped properties derive the charged part, and neither is saved to the
 * database.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A modifier chosen for one pre-order line, priced like OrderItemModifier.
    /// </summary>
    public class PreOrderItemModifier : BaseEntity
    {
        public int PreOrderItemId { get; set; }
        public PreOrderItem PreOrderItem { get; set; }

        public int ModifierProductId { get; set; }
        public Product ModifierProduct { get; set; }

        public int? ProductModifierGroupId { get; set; }
        public ProductModifierGroup ProductModifierGroup { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Amount { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal FreeAmount { get; set; }

        /// <summary>
        /// Free units beyond the chosen amount clamp to zero. Amount 3 with FreeAmount 1 gives 2,
        /// and Amount 1 with FreeAmount 2 gives 0 rather than -1.
        /// </summary>
        [NotMapped]
        public decimal ChargedAmount => Math.Max(0, Amount - FreeAmount);

        /// <summary>
        /// Charged units times unit price. For example, 2 charged units at 4.50 give 9.00, and a
        /// clamped 0 always gives 0.
        /// </summary>
        [NotMapped]
        public decimal ChargedTotal => ChargedAmount * Price;
    }
}
