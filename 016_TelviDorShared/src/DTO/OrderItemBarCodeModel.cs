/*
 * Carries a product's id, title and count together with its order number.
 */
namespace TelviDor.Shared.DTO
{
    public class OrderItemBarCodeModel
    {
        public int ProductId { get; set; }
        public decimal Count { get; set; }
        public string ProductTitle { get; set; }
        public string OrderNumber { get; set; }
    }
}
