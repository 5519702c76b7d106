/*
 * Describes a customer with the FIO and PhoneNumber strings and a soft-delete flag. Url is the
 * constant customer route.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class CustomerDto : IDto
    {
        public string Url => "customer";

        public int Id { get; set; }

        public string FIO { get; set; }

        public string PhoneNumber { get; set; }

        public bool IsDeleted { get; set; }
    }

}
