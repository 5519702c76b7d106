/*
 * Product-group menu entries in Russian, Uzbek and English, and a percentage price update for a
 * group category.
 */
namespace TelviDor.Shared.DTO;

public class ProductGroupItemDto
{
    public int Id { get; set; }
    public decimal Price { get; set; }
    /// <summary>
    /// Price is the group's own price, kept beside ProductPrice taken from the product itself.
    /// </summary>
    public decimal ProductPrice { get; set; }
    public string ProductTitle { get; set; }
    public string TitleRu { get; set; }
    public string TitleUz { get; set; }
    public string TitleEn { get; set; }
    public string DescriptionRu { get; set; }
    public string DescriptionUz { get; set; }
    public string DescriptionEn { get; set; }
    public int ProductGroupId { get; set; }
    public int ProductId { get; set; }
    public bool IsActive { get; set; }
    /// <summary>
    /// Flag deciding whether the entry follows the current product.
    /// </summary>
    public bool SynchronizeWithCurrentProduct { get; set; }
    public int Priority { get; set; }
    /// <summary>
    /// Nullable, so an item can sit outside any category of the group.
    /// </summary>
    public int? ProductCategoryGroupItemId { get; set; }
    /// <summary>
    /// ForceActive appears on both item and category, beside IsActive.
    /// </summary>
    public bool ForceActive { get; set; }
}

public class ProductCategoryGroupItemDto
{
    public int Id { get; set; }
    public string TitleRu { get; set; }
    public string TitleEn { get; set; }
    public string TitleUz { get; set; }
    public string ParentTitle { get; set; }
    public int CategoryId { get; set; }
    /// <summary>
    /// Nullable, and ParentTitle goes with it, for a category without a parent.
    /// </summary>
    public int? ParentCategoryId { get; set; }
    public int ProductGroupId { get; set; }
    public int Priority { get; set; }
    public bool IsActive { get; set; }
    public bool ForceActive { get; set; }
}

public class UpdateProductGroupCategoryPriceDto
{
    /// <summary>
    /// Decimal percentage applied to one category of one product group.
    /// </summary>
    public decimal Percent { get; set; }
    public int ProductGroupCategoryId { get; set; }
    public int ProductGroupId { get; set; }
}
