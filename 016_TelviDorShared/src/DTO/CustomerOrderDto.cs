/*
 * Carries a customer's name, phone, address parts and delivery price for an order; Latitude and
 * Longitude are held as strings, not numbers.
 */
namespace TelviDor.Shared.DTO
{
    public class CustomerOrderDto
    {
        public string CustomerName { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public string CustomerAddress { get; set; }

        public decimal DeliveryPrice { get; set; }

        public string AddressComment { get; set; }

        public string FloorNumber { get; set; }

        public string FlatNumber { get; set; }

        public string Entrance { get; set; }
        
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
