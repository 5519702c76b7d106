/*
 * Pairs a decimal count with a product id and a product articul id.
 */
namespace TelviDor.Shared.DTO
{
    public class AcceptedReadyProduct
    {
        public decimal Count { get; set; }
        public int ProductArticulId { get; set; }
        public int ProductId { get; set; }
    }
}
