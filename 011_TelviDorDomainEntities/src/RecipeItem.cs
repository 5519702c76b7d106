/*
 * One ingredient line of a recipe, linked back through RecipeId, holding packaging quantity, cold
 * and hot preparation losses, and gross, net and yield amounts at five decimal places.
 */
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class RecipeItem : BaseEntity, INeedSync, ISyncable, IStoreRemove
    {
        [Column(TypeName = "decimal(16, 5)")] public decimal QuantityInPackaging { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal ColdPreparationLoss { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal HotPreparationLoss { get; set; }
        /// <summary>
        /// Gross, Net and Yield are stored as given; nothing here computes one from another or from
        /// the losses.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")] public decimal Gross { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal Net { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal Yield { get; set; }

        /// <summary>
        /// RecipeId names the owning Recipe, whose RecipeItems collection holds this line.
        /// </summary>
        public int RecipeId { get; set; }
        public Recipe Recipe { get; set; }
        public Ingredient Ingredient { get; set; }
        public int IngredientId { get; set; }
        public int ArticulId { get; set; }
        public bool NeedSync { get; set; }
    }
}
