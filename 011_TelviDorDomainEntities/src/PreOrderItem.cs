/*
 * Describes one product line of a PreOrder with its price, count, total, group, worker, comment
 * and modifiers, plus a computed sum of the modifiers' charged totals.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace TelviDor.Domain.Entities
{
    public class PreOrderItem : BaseEntity, IStoreRemove
    {
        public int ProductId { get; set; }
        /// <summary>
        /// Stored as decimal(16, 5), which allows 11 digits before the point and 5 after it.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Count { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Total { get; set; }
        public int GroupNumber { get; set; }
        public int WorkerId { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool UseInServicePercentage { get; set; }

        public int PreOrderId { get; set; }
        public PreOrder PreOrder { get; set; }

        public Product Product { get; set; }

        public ICollection<PreOrderItemModifier> PreOrderItemModifiers { get; set; }

        /// <summary>
        /// Computed in memory and not stored; it gives 0 when the collection is null, and modifiers
        /// charging 1.50 and 2.25 give 3.75.
        /// </summary>
        [NotMapped]
        public decimal ModifiersTotal => PreOrderItemModifiers?.Sum(m => m.ChargedTotal) ?? 0m;
    }
}
