namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    /// <summary>
    /// Category entry inside a product group; CategoryId is the category's ArticulId.
    /// </summary>
    public class ProductCategoryGroupItemDto : IDto
    {
        public int Id { get; set; }
        public int ProductGroupId { get; set; }
        public int CategoryId { get; set; }
        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }
        public int Priority { get; set; }
        public bool IsActive { get; set; }
        public bool ForceActive { get; set; }

        public string Url => "productGroupV2/category";
    }
}
