/*
 * Pairs nullable customer and address ids with phone and address text, and Default yields a fresh
 * all-null instance.
 */
namespace TelviDor.WebApi.Models
{
    public class CustomerAndAddress
    {
        public int? CustomerAddressId { get; set; }
        public int? CustomerId { get; set; }
        public string PhoneNumber { get; set; }
        public string Address { get; set; }
        
        public static CustomerAndAddress Default => new CustomerAndAddress();
    }
}
