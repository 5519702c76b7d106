/*
 * Recipe as it stood from FromDate, with an optional ToDate, for a product or an ingredient
 * through two nullable ids. It also holds a portion yield and its item lines.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class RecipeSnapshoot : BaseEntity, IEntityRecipe
    {
        public DateTime FromDate { get; set; }
        public DateTime? ToDate { get; set; }

        public int? ProductId { get; set; }
        public Product Product { get; set; }

        public int? IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }

        public decimal PortionYield { get; set; }

        public ICollection<RecipeItemSnapshoot> RecipeItemSnapshoots { get; set; }
    }
}
