/*
 * Describes one line of a worker personal order: product, price, count, total and group number,
 * tied to its parent through PersonalWorkerOrderId.
 */
namespace TelviDor.Shared.DTO
{
    public class CreateWorkerPersonalOrderItemDto
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public decimal Price { get; set; }
        public decimal Count { get; set; }
        public decimal Total { get; set; }
        public int GroupNumber { get; set; }
        public int? WorkerId { get; set; }
        public int PersonalWorkerOrderId { get; set; }
    }
}
