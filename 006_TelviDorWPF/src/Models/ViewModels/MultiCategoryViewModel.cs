/*
 * Display model for one category of products together with its subcategories, with lookups by
 * product title and by product id. Both lookups scan this category's own products first and then
 * the products of its direct children.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using TelviDor.WPF.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.Models.ViewModels
{
    public class MultiCategoryViewModel : ViewModelBase
    {
        /// <summary>
        /// A ProductsPerRow of 0 turns the uniform grid off.
        /// </summary>
        public bool UseUniformGrid => ProductsPerRow != 0;

        public int ProductsPerRow { get; set; }
        public int Priority { get; set; }
        public int CategoryId { get; set; }

        public string Title { get; set; }

        public int ParentId { get; set; }

        public string Icon { get; set; }

        public bool UseMinimizeVersion { get; set; }

        public bool FullDisplayCategoryName { get; set; }

        public int CharactersCount { get; set; }

        public ICollection<MultiCategoryViewModel> ChildCategories { get; set; }
        public ICollection<ProductResponse> Products { get; set; }

        /// <summary>
        /// Both collections start empty, so the lookups below can enumerate them without null
        /// checks.
        /// </summary>
        public MultiCategoryViewModel()
        {
            Products = new List<ProductResponse>();
            ChildCategories = new List<MultiCategoryViewModel>();
        }

        /// <summary>
        /// Lazy iterator that yields matches as enumeration proceeds. The match is ordinal and
        /// case-sensitive, and only one level of ChildCategories is searched.
        /// </summary>
        public IEnumerable<ProductResponse> Search(string searchingString)
        {
            foreach (var item in Products)
            {
                if (item.Title.Contains(searchingString))
                {
                    yield return item;
                }
            }

            foreach (var item in ChildCategories.SelectMany(x => x.Products))
            {
                if (item.Title.Contains(searchingString))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Returns the first product with a matching id, checking own products before child
        /// products. When there is no match it returns (false, 0).
        /// </summary>
        public (bool complete, decimal remainder) CountRemainder(int productId)
        {
            foreach (var item in Products)
            {
                if (item.Id == productId)
                {
                    return (true, item.Remainder);
                }
            }

            foreach (var item in ChildCategories.SelectMany(x => x.Products))
            {
                if (item.Id == productId)
                {
                    return (true, item.Remainder);
                }
            }

            return (false, 0);
        }
    }
}
