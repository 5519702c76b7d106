/*
 * Describes one paid line of an order: product id and title, count, price, total and the product's
 * print properties.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO
{
    public class PaymentOrderItemDto
    {
        public int Id { get; set; }
        public string ProductTitle { get; set; }
        public decimal Count { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public int ProductId { get; set; }
        public PrintProductPropertyItem PrintProductPropertyItem { get; set; }
    }
}
