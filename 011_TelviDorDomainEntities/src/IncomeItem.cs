/*
 * One line of an income: an ingredient with its quantities, price, maximum price and VAT rate. It
 * links to its income, its worker, an optional packing and a Mark.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class IncomeItem : BaseEntity, INeedSync
    {
        [Column(TypeName = "decimal(16, 5)")]
        public decimal IncomedQuantity { get; set; } // THIS IS ACTUALY QUANITY IN BOX
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Quantity { get; set; } // THIS IS ACTUALY QUANITY IN INGREDIENT UNIT TYPE (pcs kg so on.)

        public int WorkerId { get; set; }
        public int IngredientId { get; set; }
        public int IncomeId { get; set; }

        /// <summary>
        /// Price, IngredientMaxPrice and VatRate are all stored as decimal(16, 5), keeping five
        /// digits after the point, so a rate of 0.12 is held exactly.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal IngredientMaxPrice { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal VatRate { get; set; }

        public bool NeedSync { get; set; }

        public int ArticulId { get; set; }

        /// <summary>
        /// Nullable, so a line may exist without a packing; the IngredientPacking navigation then
        /// has nothing to load.
        /// </summary>
        public int? IngredientPackingId { get; set; }
        public IngredientPacking IngredientPacking { get; set; }
        public Income Income { get; set; }
        public Worker Worker { get; set; }
        public Ingredient Ingredient { get; set; }
        public Mark Mark { get; set; }
    }
}
