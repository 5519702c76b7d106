/*
 * Self price of one product on one order item.
 */
namespace TelviDor.WebApi.Models
{
    public class ProductSelfPriceInOrderItem
    {
        public decimal SelfPrice { get; set; }

        public int OrderItemId { get; set; }

        public int ProductId { get; set; }
    }
}
