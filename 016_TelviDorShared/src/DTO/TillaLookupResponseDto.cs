/*
 * Returns a found customer's id, name and available points.
 */
namespace TelviDor.Shared.DTO
{
    public class TillaLookupResponseDto
    {
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public int AvailablePoints { get; set; }
    }
}
