/*
 * Delivery address as full text, with latitude and longitude both held as strings.
 */
namespace Telvidor.Application.Contract.Models
{
    public class DeliveryAddress
    {
        public string Full { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }
    }
}
