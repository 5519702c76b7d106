/*
 * Places a product into a product group with its own price and priority, plus titles and
 * descriptions in Ru, Uz and En variants. IsActive, ForceActive and SynchronizeWithCurrentProduct
 * are independent flags with no logic here. ProductCategoryGroupItemId is optional. Url is
 * "productGroupV2/product".
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ProductGroupItemDto : IDto
    {
        public int Id { get; set; }
        public int ProductGroupId { get; set; }
        public decimal Price { get; set; }
        public int ProductId { get; set; }
        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }
        public string DescriptionRu { get; set; }
        public string DescriptionUz { get; set; }
        public string DescriptionEn { get; set; }
        public bool IsActive { get; set; }
        public bool ForceActive { get; set; }
        public bool SynchronizeWithCurrentProduct { get; set; }
        public int Priority { get; set; }
        public int? ProductCategoryGroupItemId { get; set; }

        public string Url { get { return "productGroupV2/product"; } }
    }
}
