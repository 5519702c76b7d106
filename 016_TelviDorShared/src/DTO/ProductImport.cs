/*
 * Import shapes: a category title with its list of products, each having prices and codes.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ProductImport
    {
        public string Title { get; set; }

        public decimal Price { get; set; }

        public decimal SelfPrice { get; set; }

        public string Icps { get; set; }

        public string Barcode { get; set; }

        public string PackageCode { get; set; }
    }

    /// <summary>
    /// Products is null unless assigned.
    /// </summary>
    public class CategoryImport
    {
        public string Title { get; set; }

        public List<ProductImport> Products { get; set; }
    }
}
