/*
 * Order line for requests: product id and name, plus price, quantity and amount as plain decimals.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.Noor
{
    public class BaseOrderItemRequest
    {
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal Price { get; set; }
        public decimal Qty { get; set; }
        public decimal Amount { get; set; }
    }
}
