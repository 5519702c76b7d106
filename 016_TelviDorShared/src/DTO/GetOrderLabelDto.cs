/*
 * Label changes on one order, split into removed and added product-label groups.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class GetOrderLabelDto
{
    public int OrderId { get; set; }
    public IEnumerable<ProductAndLabel> RemovedLabels { get; set; }
    public IEnumerable<ProductAndLabel> AddedLabels { get; set; }
}

public class ProductAndLabel
{
    /// <summary>
    /// Sets every field at once. The labels array is stored as given, with no copy or null check.
    /// </summary>
    public ProductAndLabel(string product, int productId, string[] labels)
    {
        Product = product;
        ProductId = productId;
        Labels = labels;
    }

    public string Product { get; set; }
    public int ProductId { get; set; }
    public string[] Labels { get; set; }
}
