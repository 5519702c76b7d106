/*
 * Mutable data holders with no behaviour: their constructors only copy arguments into settable
 * properties, so any validation or arithmetic on these values happens in the code that uses them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telvidor.Application.Services
{
    class ConsumeIngredientItem
    {
        public int WarehouseId { get; set; }
        public int ProductId { get; set; }
        public decimal Count { get; set; }
        public bool IsCombo { get; set; }
    }
    class Consume
    {
        public decimal TotalConsumeCount { get; set; }
        public decimal ColdPreparationLoss { get; set; }
        public decimal HotPreparationLoss { get; set; }
        public decimal IngredientSelfPrice { get; set; }
        /// <summary>
        /// The warehouse id this ingredient from
        /// </summary>
        public int WarehouseId { get; set; }
    }
    class ConsumeRecipe
    {
        /// <summary>
        /// The totalYield argument is stored as PortionYield, so the value goes in under a
        /// different name than the property exposes.
        /// </summary>
        public ConsumeRecipe(decimal totalYield, IEnumerable<ConsumeRecipeItem> recipeItems)
        {
            PortionYield = totalYield;
            // The sequence reference is kept as given, not materialised, so a deferred LINQ query
            // passed here runs again on every enumeration of RecipeItems.
            RecipeItems = recipeItems;
        }

        public decimal PortionYield { get; set; }
        public IEnumerable<ConsumeRecipeItem> RecipeItems { get; set; }
    }
    class ConsumeRecipeItem
    {
        /// <summary>
        /// Positional calls must follow this parameter order (ingredient id, quantity, cold loss,
        /// hot loss, then the flag), not the property order below.
        /// </summary>
        public ConsumeRecipeItem(int ingredientId, decimal quantity, decimal coldLoss, decimal hotLoss, bool writeoffByOwnRecipe)
        {
            IngredientId = ingredientId;
            Quantity = quantity;
            ColdLoss = coldLoss;
            HotLoss = hotLoss;
            WriteoffByOwnRecipe = writeoffByOwnRecipe;
        }

        public bool WriteoffByOwnRecipe { get; set; }
        public decimal Quantity { get; set; }//Net Weight
        public decimal ColdLoss { get; set; }
        public decimal HotLoss { get; set; }
        public int IngredientId { get; set; }
    }
}
