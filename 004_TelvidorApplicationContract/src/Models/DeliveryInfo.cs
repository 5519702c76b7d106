/*
 * Client name, phone number and DeliveryAddress for a delivery order.
 */
namespace Telvidor.Application.Contract.Models
{
    public class DeliveryInfo
    {
        public string ClientName { get; set; }

        public string PhoneNumber { get; set; }

        public DeliveryAddress DeliveryAddress { get; set; }
    }
}
