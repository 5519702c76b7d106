/*
 * Records one payment toward a debt: amount, payment method and debt id.
 */
namespace TelviDor.Shared.DTO
{
    public class PayedDebtDto
    {
        public int Id { get; set; }

        public decimal Amount { get; set; }

        public int PaymentMethodId { get; set; }

        public int OrderDebtId { get; set; }
    }
}
