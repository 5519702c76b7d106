/*
 * Sealed delivery address with coordinates as doubles, address text, entrance, door phone and an
 * optional floor.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.Noor
{
    public sealed class DeliveryAddressDto
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string Address { get; set; }
        public string Entrance { get; set; }
        public string DoorPhone { get; set; }
        public int? Floor { get; set; }
    }
}
