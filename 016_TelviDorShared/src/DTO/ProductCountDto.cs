/*
 * Product name and id paired with a decimal count.
 */
namespace TelviDor.Shared.DTO
{
    public class ProductCountDto
    {
        public string Product { get; set; }

        public int ProductId { get; set; }

        public decimal Count { get; set; }
    }
}
