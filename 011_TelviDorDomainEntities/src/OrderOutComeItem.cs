/*
 * Per-ingredient consumption line of an OrderOutCome: self-price, loss count and total consumed
 * count, cold and hot preparation losses, and an optional warehouse.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class OrderOutComeItem : BaseEntity
    {
        /// <summary>
        /// All five amounts use decimal(16, 5), with up to 11 digits before the point and 5 after.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal SelfPrice { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal LossCount { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal TotalConsumeCount { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal ColdPreparationLoss { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal HotPreparationLoss { get; set; }

        public int OrderOutComeId { get; set; }
        public OrderOutCome OrderOutCome { get; set; }

        public int IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }

        /// <summary>
        /// Nullable, so a line may carry no warehouse.
        /// </summary>
        public int? WarehouseId { get; set; }
        public Warehouse Warehouse { get; set; }
    }
}
