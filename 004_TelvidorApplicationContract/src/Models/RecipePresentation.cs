/*
 * Recipe header implementing IRecipe. It holds a nullable product id and a nullable ingredient id
 * as owner, a write-off method, a portion yield and its lines. Mapper.ToRecipe creates it in this
 * code and stamps CreatedAt with the local time.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using Telvidor.Application.Contract.Models.Common;
using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class RecipePresentation : IRecipe
    {
        /// <summary>
        /// Both owner ids may be null, and nothing checks that exactly one of them is set.
        /// </summary>
        public RecipePresentation(DateTime createdAt,
                                  WriteOffMethod writeOffMethod,
                                  int? productId,
                                  int? ingredientId,
                                  decimal portionYield,
                                  IEnumerable<IRecipeItem> recipeItems)
        {
            CreatedAt = createdAt;
            ProductId = productId;
            IngredientId = ingredientId;
            // The passed sequence is kept as is. When it comes from Mapper it is a lazy query, so
            // each read of RecipeItems builds new RecipeItemPresentation objects.
            RecipeItems = recipeItems;
            PortionYield = portionYield;
            WriteOffMethod = writeOffMethod;
        }

        public DateTime CreatedAt
        {
            get;
            set;
        }
        public int? ProductId
        {
            get;
            set;
        }
        public int? IngredientId
        {
            get;
            set;
        }
        public IEnumerable<IRecipeItem> RecipeItems
        {
            get;
            set;
        }
        public decimal PortionYield
        {
            get;
            set;
        }
        public WriteOffMethod WriteOffMethod
        {
            get;
            set;
        }
    }
}
