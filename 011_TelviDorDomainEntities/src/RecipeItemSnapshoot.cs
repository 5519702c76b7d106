/*
 * One ingredient line of a RecipeSnapshoot: quantity in packaging and cold and hot preparation
 * losses, each stored with five decimal places.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class RecipeItemSnapshoot : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")]
        public decimal QuantityInPackaging { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal ColdPreparationLoss { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal HotPreparationLoss { get; set; }

        public int RecipeSnapshootId { get; set; }
        public RecipeSnapshoot RecipeSnapshoot { get; set; }

        public Ingredient Ingredient { get; set; }
        public int IngredientId { get; set; }
    }
}
