/*
 * Pairs a customer with one of their addresses, carrying the nullable ids next to the phone,
 * address text and name.
 */
namespace Telvidor.Application.Contract.Models
{
    public class CustomerAndAddress
    {
        public int? CustomerAddressId { get; set; }

        public int? CustomerId { get; set; }

        public string PhoneNumber { get; set; }

        public string Address { get; set; }

        public string CustomerName { get; set; }

        /// <summary>
        /// Each read builds a new instance with all fields null, so changing the result never
        /// affects later reads.
        /// </summary>
        public static CustomerAndAddress Default => new CustomerAndAddress();
    }
}
