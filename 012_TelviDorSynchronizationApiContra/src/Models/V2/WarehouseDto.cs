namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    /// <summary>
    /// Warehouse record; IsMain marks the main one.
    /// </summary>
    public class WarehouseDto : IDto
    {
        public int Id { get; set; }
        public int ArticulId { get; set; }
        public string Title { get; set; }
        public string OrgCode { get; set; }
        public string CompanyId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsMain { get; set; }

        public string Url { get { return "warehouse"; } }
    }
}
