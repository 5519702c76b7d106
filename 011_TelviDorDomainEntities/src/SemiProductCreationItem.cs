/*
 * One ingredient input line of a SemiProductCreation, holding its self price, recipe count and
 * total count as decimal(16, 5).
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class SemiProductCreationItem : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")]
        public decimal SelfPrice { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal RecipeCount { get; set; }
        /// <summary>
        /// Stored beside RecipeCount; this type does not compute one from the other, so the caller
        /// sets both.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal TotalCount { get; set; }
        #region Relations
        #region Ingredient
        public Ingredient Ingredient { get; set; }

        public int IngredientId { get; set; }
        #endregion
        #region Production
        public int SemiProductCreationId { get; set; }

        public int ArticulId { get; set; }


        public SemiProductCreation SemiProductCreation { get; set; }
        #endregion

        #endregion
    }
}
