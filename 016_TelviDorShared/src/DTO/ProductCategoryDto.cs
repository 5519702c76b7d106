/*
 * Describes a product category with its priority, products per row, optional parent category id,
 * title and icon, along with the ProductResponse entries it contains.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ProductCategoryDto
    {
        public int ProductsPerRow { get; set; }
        public int Priority { get; set; }
        public int CategoryId { get; set; } 
        public int? ParentId { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public IEnumerable<ProductResponse> Products { get; set; }
    }
}
