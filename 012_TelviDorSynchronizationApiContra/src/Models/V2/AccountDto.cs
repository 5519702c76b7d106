/*
 * Account record for V2 sync with balance, type and main and deleted flags; Url is a fixed string
 * exposed through IDto.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class AccountDto : IDto
    {
        public int Id { get; set; }
        public int ArticulId { get; set; }
        public string Title { get; set; }
        public decimal Balance { get; set; }
        public int Type { get; set; }
        public bool IsMain { get; set; }
        public bool IsDeleted { get; set; }
        public string Url => "account";
    }
}
