/*
 * Describes one address of a customer, linked by both CustomerId and phone number. Coordinates are
 * kept as strings rather than numbers, so no numeric format is enforced.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class CustomerAddressDto : IDto
    {
        public string Url => "customer/address";

        public int Id { get; set; }

        public string Address { get; set; }

        public int CustomerId { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }
    }
    
}
