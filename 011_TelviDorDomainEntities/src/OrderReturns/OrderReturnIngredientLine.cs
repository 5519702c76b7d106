using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Ingredient put back into a warehouse by a return, at its cost price.
    /// </summary>
    public class OrderReturnIngredientLine : BaseEntity
    {
        public int OrderReturnId { get; set; }
        public OrderReturn OrderReturn { get; set; }
        public int IngredientWarehouseId { get; set; }
        public IngredientWarehouse IngredientWarehouse { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal TotalConsumeCount { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal SelfPrice { get; set; }

        public Guid SyncId { get; set; } = Guid.NewGuid();
    }
}
