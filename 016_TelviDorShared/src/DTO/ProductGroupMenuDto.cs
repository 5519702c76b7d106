/*
 * Named menu group of product items and category items.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class ProductGroupMenuDto
{
    /// <summary>
    /// Leaves Title and both lists null.
    /// </summary>
    public ProductGroupMenuDto()
    {
    }

    /// <summary>
    /// Assigns the collections as given, without copying them.
    /// </summary>
    public ProductGroupMenuDto(string title,
        IEnumerable<ProductGroupItemDto> products,
        IEnumerable<ProductCategoryGroupItemDto> categories)
    {
        Products = products;
        Categories = categories;
        Title = title;
    }
    public string Title { get; set; }
    public IEnumerable<ProductGroupItemDto> Products { get; set; }
    public IEnumerable<ProductCategoryGroupItemDto> Categories { get; set; }
}
