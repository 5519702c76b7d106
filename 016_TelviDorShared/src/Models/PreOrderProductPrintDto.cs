/*
 * One product line for printing pre-orders. Total is stored rather than computed from Price and
 * Quantity.
 */
namespace TelviDor.Shared.Models
{
    public class PreOrderProductPrintDto
    {
        public decimal Total { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public int ProductId { get; set; }

        public string Title { get; set; }
    }
}
