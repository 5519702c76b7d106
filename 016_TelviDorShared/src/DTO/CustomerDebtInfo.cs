/*
 * Pairs a customer id and an FIO string with a debt amount.
 */
namespace TelviDor.Shared.DTO
{
    public class CustomerDebtInfo
    {
        public int Id { get; set; }
        public string FIO { get; set; }
        public decimal DebtAmount { get; set; }
    }
}
