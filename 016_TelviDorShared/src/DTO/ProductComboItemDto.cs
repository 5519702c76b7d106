/*
 * Combo composition line linking a parent product to a child product with a decimal count.
 */
namespace TelviDor.Shared.DTO
{
    public class ProductComboItemDto
    {
        public int Id { get; set; }

        public int ParentProductId { get; set; }

        public int ChildProductId { get; set; }

        public string ProductTitle { get; set; }

        public decimal Count { get; set; }
    }
}
