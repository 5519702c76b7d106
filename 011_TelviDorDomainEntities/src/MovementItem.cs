/*
 * One ingredient line of a Movement, with total quantity, quantity and price stored as decimal(16,
 * 5) and an optional ingredient packing.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class MovementItem : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")]
        public decimal TotalQuantity { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Quantity { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }

        #region Relations
        #region Ingredient

        public int IngredientId { get; set; }

        public Ingredient Ingredient { get; set; }
        #endregion

        public int MovementId { get; set; }

        public Movement Movement { get; set; }

        /// <summary>
        /// Nullable, so a line may have no packing; Quantity and TotalQuantity are stored
        /// separately and are not derived from each other here.
        /// </summary>
        public int? IngredientPackingId { get; set; }

        public IngredientPacking IngredientPacking { get; set; }
        #endregion

        public int ArticulId { get; set; }
    }
}
