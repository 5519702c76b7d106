/*
 * A page of PaymentDataDtoV2 rows, with amounts split into debt payments, prepayments, order
 * payments and change, plus an overall Total.
 */
using TelviDor.Domain.Entities.DTO;

namespace TelviDor.Shared.Models
{
    public class PaymentsPagination : PaginationObject<PaymentDataDtoV2>
    {
        public decimal DebtPaymentsAmount { get; set; }
        public decimal PrePaymentAmount { get; set; }
        public decimal OrdersPaymentAmount { get; set; }
        public decimal ChangeAmount { get; set; }
        public decimal Total { get; set; }
    }
}
