/*
 * Identifies one order item to delete by its order, product and item ids, plus the worker.
 */
namespace TelviDor.Shared.Request
{
    public class DeleteOrderItemRequest
    {
        public int OrderId { get; set; }
        public int ProductId { get; set; }
        public int OrderItemId { get; set; }
        public int WorkerId { get; set; }
    }
}
