/*
 * Named group of ingredients with active, deleted and sync flags. Its members are held as
 * IngredientCategoryIngredient rows, each pairing it with one ingredient.
 */
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class IngredientCategory : BaseEntity, INeedSync, ISyncable, IArticul
    {
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public bool NeedSync { get; set; }
        public int ArticulId { get; set; }
        public ICollection<IngredientCategoryIngredient> IngredientCategoryIngredients { get; set; }
    }
}
