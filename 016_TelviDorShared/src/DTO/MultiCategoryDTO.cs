/*
 * Describes a category as a tree node: ChildCategories nests the same type to any depth, and
 * Products lists that node's products.
 */
using TelviDor.Shared.Responses;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class MultiCategoryDTO
    {

        public int ProductsPerRow { get; set; }
        public int Priority { get; set; }
        public int CategoryId { get; set; }
        public string Title { get; set; }
        public int? ParentId { get; set; }
        public string Icon { get; set; }
        public IEnumerable<MultiCategoryDTO> ChildCategories { get; set; }
        public IEnumerable<ProductResponse> Products { get; set; }
    }
}
