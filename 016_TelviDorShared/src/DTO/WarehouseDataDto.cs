/*
 * Holds a warehouse id and title, with an organization code, company id and company name.
 */
namespace TelviDor.Shared.DTO
{
    public class WarehouseDataDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string OrganizationCode { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
    }
}
