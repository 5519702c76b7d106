/*
 * Product list row with prices, category, recipe flags and printer names.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ProductViewDto
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public decimal Price { get; set; }

        public decimal SelfPrice { get; set; }

        public int Priority { get; set; }

        public bool InSale { get; set; }

        public bool UserLabel { get; set; }

        public string CategoryTitle { get; set; }

        public int ProductCategoryId { get; set; }

        /// <summary>
        /// HasRecipe and HasRecipeAndAnyItems are separate flags; this class does not derive one
        /// from the other.
        /// </summary>
        public bool HasRecipe { get; set; }

        public bool HasRecipeAndAnyItems { get; set; }

        /// <summary>
        /// Null unless assigned.
        /// </summary>
        public IEnumerable<string> PrinterNames { get; set; }

        public bool DangerRecipe { get; set; }
    }
}
