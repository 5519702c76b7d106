/*
 * Provider transfer object with contact fields, a decimal balance and a deletion flag. Url is the
 * fixed value "provider" required by IDto.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ProviderDto : IDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string OrganizationName { get; set; }
        public string PhoneNumber { get; set; }
        public decimal Balance { get; set; }
        public bool IsDeleted { get; set; }

        public string Url => "provider";
    }
}
