namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    /// <summary>
    /// Product group; its products and categories go to the sub-paths of the same endpoint.
    /// </summary>
    public class ProductGroupDto : IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool CanBeUsedInOrder { get; set; }
        public bool IsDeleted { get; set; }

        public string Url => "productGroupV2";
    }
}
