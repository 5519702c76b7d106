/*
 * Turns a flat set of product categories into an ordered, flat list of display models for the call
 * center. Categories and products are sorted by Priority. Each category not yet placed is emitted
 * and then immediately followed by the categories that the caller's mapping function pairs with
 * it, which become its children. Nothing is nested through ChildCategories; the parent link is
 * kept only in ParentId.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.Models.ViewModels
{
    public class MultiCategoryBuilder
    {
        /// <summary>
        /// For example, with A (priority 1), B (priority 2, mapped to A) and C (priority 3), the
        /// result is A, then B with ParentId A, then C with ParentId left at 0. funcOnMapping is
        /// called as (candidate, current parent).
        /// </summary>
        public static IEnumerable<MultiCategoryViewModel> BuildMultiCategoriesToCallCenter(
            IEnumerable<ProductCategory> categories,
            Func<ProductCategory, ProductCategory, bool> funcOnMapping,
            bool userMinVersion)
        {
            List<MultiCategoryViewModel> result = new List<MultiCategoryViewModel>();

            // Ids that have already been emitted, whether as a parent or as a child. This keeps
            // any category from appearing twice, including a second entry with a duplicate id.
            HashSet<int> usedCategoryId = new HashSet<int>();

            // OrderBy is deferred and stable, so ties keep their input order. This sequence is
            // sorted again each time the outer loop or the inner loop enumerates it.
            var sortedCategories = categories.OrderBy(x => x.Priority);

            foreach (var category in sortedCategories)
            {
                var sortedProducts = category.Products;

                sortedProducts = sortedProducts.OrderBy(x => x.Priority);

                // The model is built before the used-id check and is thrown away if this category
                // was already attached as a child. Top-level entries keep all their products,
                // including those not InSale.
                var multiCategory = new MultiCategoryViewModel()
                {
                    UseMinimizeVersion = userMinVersion,
                    CategoryId = category.Id,
                    Title = category.Title,
                    Products = sortedProducts.Select(x => new ProductResponse()
                    {
                        Count = x.Count,
                        ProductPhotos = x.ProductPhotos,
                        Id = x.Id,
                        InSale = x.InSale,
                        Price = x.Price,
                        Priority = x.Priority,
                        ProductCategoryId = x.ProductCategoryId,
                        Remainder = -1,
                        Title = x.Title,
                        ArticulId = x.ArticulId,
                        UseInServicePercentage = x.UseInServicePercentage,
                        UseLabel = x.UseLabel
                    })
                    .ToList(),
                    Icon = category.Image
                };

                // A category already taken as a child is skipped here, so its own mapped children
                // are not gathered under it. They are attached to a later parent or emitted on
                // their own when reached.
                if (!usedCategoryId.Contains(category.Id))
                {
                    result.Add(multiCategory);
                    // The id is marked before the inner scan, so the mapping function is never
                    // asked to pair a category with itself.
                    usedCategoryId.Add(category.Id);

                    foreach (var inSideCategory in sortedCategories)
                    {
                        if (!usedCategoryId.Contains(inSideCategory.Id))
                        {
                            // Each unused category is offered to the current parent once. The
                            // first parent in priority order that matches claims it.
                            bool currentParentCategory = funcOnMapping(inSideCategory, category);

                            if (currentParentCategory)
                            {
                                // Child entries list only InSale products, and every product gets
                                // Remainder -1.
                                MultiCategoryViewModel currentMultiCategory = new MultiCategoryViewModel()
                                {
                                    CategoryId = inSideCategory.Id,
                                    UseMinimizeVersion = userMinVersion,
                                    Title = inSideCategory.Title,
                                    Products = inSideCategory.Products
                                    .Where(x => x.InSale)
                                    .OrderBy(x => x.Priority)
                                    .Select(x => new ProductResponse()
                                    {
                                        Count = x.Count,
                                        ProductPhotos = x.ProductPhotos,
                                        Id = x.Id,
                                        InSale = x.InSale,
                                        Price = x.Price,
                                        Priority = x.Priority,
                                        ProductCategoryId = x.ProductCategoryId,
                                        Remainder = -1,
                                        Title = x.Title,
                                        ArticulId = x.ArticulId,
                                        UseInServicePercentage = x.UseInServicePercentage,
                                        UseLabel = x.UseLabel
                                    })
                                    .ToList(),
                                    Icon = inSideCategory.Image,
                                    ParentId = category.Id
                                };
                                result.Add(currentMultiCategory);
                                usedCategoryId.Add(currentMultiCategory.CategoryId);
                            }
                        }
                    }
                }
            }

            // The order is parent first, then its children by priority, then the next unused
            // parent.
            return result;
        }
    }
}
