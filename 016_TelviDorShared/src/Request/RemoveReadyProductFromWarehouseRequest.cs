/*
 * Pairs a worker id with the product to remove.
 */
namespace TelviDor.Shared.Request
{
    public class RemoveReadyProductFromWarehouseRequest
    {
        public int WorkerId { get; set; }
        public int ProductId { get; set; }
    }
}
