/*
 * Carries a product id and the quantity left for it in a stop list.
 */
namespace TelviDor.Shared.DTO
{
    public class AvailableStopListProductDto
    {
        public int ProductId { get; set; }
        public decimal Quantity { get; set; }
    }
}
