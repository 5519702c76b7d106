/*
 * Data shapes for a category-grouped sales report: a root with sale and return groupings plus
 * per-category totals, categories that each list their products, and a food-point wrapper around a
 * category list. The parameterless root constructor leaves all three collections null. The
 * two-argument constructor sets only Categories and ReturnCategories, so CategoryGroupedModels
 * stays null until it is assigned separately.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    public class CategoryGroupedRoot
    {
        public CategoryGroupedRoot()
        {
        }

        public CategoryGroupedRoot(IEnumerable<CategoryGrouped> categories, IEnumerable<CategoryGrouped> returnCategories)
        {
            Categories = categories;
            ReturnCategories = returnCategories;
        }

        public IEnumerable<CategoryGrouped> Categories { get; set; }
        public IEnumerable<CategoryGrouped> ReturnCategories { get; set; }
        /// <summary>
        /// Per-category totals with returns already netted in.
        /// </summary>
        public IEnumerable<CategoryGroupedModel> CategoryGroupedModels { get; set; }
    }

    public class CategoryGrouped
    {
        public int CategoryId { get; set; }
        public string CategoryTitle { get; set; }
        /// <summary>
        /// A List rather than IEnumerable, so rows can be added after the group is built.
        /// </summary>
        public List<ProductGroupedInCategory> Products { get; set; }
    }

    public class ProductGroupedInCategory
    {
        /// <summary>
        /// Repeats the owning category's id, so a product row still carries its category when it is
        /// read on its own.
        /// </summary>
        public int CategoryId { get; set; }
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public decimal Count { get; set; }
        public decimal SelfPrice { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// A preformatted copy of Total; nothing in this class keeps the two in step.
        /// </summary>
        public string TotalString { get; set; }
        /// <summary>
        /// Stored beside Modifiers; nothing in this class computes it from that list.
        /// </summary>
        public int ModifierHash { get; set; }
        public IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
    }

    /// <summary>
    /// Categories sold at one food point, identified by FoodPointId and its title.
    /// </summary>
    public class FoodPointGrouped : IFoodPointItem
    {
        public string FoodPoint { get; set; }
        public int FoodPointId { get; set; }

        public IEnumerable<CategoryGrouped> Categories { get; set; }
    }
}
