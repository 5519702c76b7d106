/*
 * Line of an IngredientCreation giving a decimal count of one ingredient. It is linked to its
 * parent by id and navigation, and carries its own nested ingredient entries.
 */
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class IngredientCreationItem : BaseEntity
    {
        public decimal Count { get; set; }

        public int IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }

        public int IngredientCreationId { get; set; }
        public IngredientCreation IngredientCreation { get; set; }

        public ICollection<IngredientCreationIngredientItem> IngredientCreationIngredientItems { get; set; }
    }
}
