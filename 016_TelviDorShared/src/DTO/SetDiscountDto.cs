/*
 * Carries a discount both as a percentage and as an amount.
 */
namespace TelviDor.Shared.DTO
{
    public class SetDiscountDto
    {
        public decimal DiscountPercent { get; set; }
        public decimal DiscountAmount { get; set; }
    }
}
