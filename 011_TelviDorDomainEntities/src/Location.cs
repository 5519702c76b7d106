/*
 * Latitude and longitude kept as strings; CustomerAddress holds it as its Location property.
 */
namespace TelviDor.Domain.Entities
{
    public class Location
    {
        public string Latitude { get; set; }

        public string Longitude { get; set; }
    }
}
