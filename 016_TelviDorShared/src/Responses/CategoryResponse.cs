/*
 * Returns a category with its priority, image, articul id, a nullable ProductCategoryId and nested
 * products.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.Responses
{
    public class CategoryResponse
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Priority { get; set; }
        public string Image { get; set; }
        public int? ProductCategoryId { get; set; }
        public int ArticulId { get; set; }
        public IEnumerable<ProductResponse> Products { get; set; }
    }
}
