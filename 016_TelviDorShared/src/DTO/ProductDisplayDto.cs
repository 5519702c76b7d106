/*
 * Product summary with two title/price pairs; nothing here links one pair to the other.
 */
namespace TelviDor.Shared.DTO
{
    public class ProductDisplayDto
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public decimal Price { get; set; }

        public string ProductTitle { get; set; }

        public decimal ProductPrice { get; set; }
    }
}
