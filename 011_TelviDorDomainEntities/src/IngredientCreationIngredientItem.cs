/*
 * One ingredient with a decimal total count, held in IngredientCreationItem's collection without a
 * back-reference.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class IngredientCreationIngredientItem : BaseEntity
    {
        public decimal TotalCount { get; set; }

        public Ingredient Ingredient { get; set; }
        public int IngredientId { get; set; }
    }
}
