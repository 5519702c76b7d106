/*
 * Request to write off a quantity of one product from a warehouse, with a comment.
 */
namespace TelviDor.Shared.DTO
{
    public class WriteoffByProductRequest
    {
        public int ProductId { get; set; }
        public string Comment { get; set; }
        public decimal Quantity { get; set; }
        public int WarehouseId { get; set; }
    }
}
