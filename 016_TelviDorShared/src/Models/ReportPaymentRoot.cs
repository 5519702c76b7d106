/*
 * A paginated set of payment report rows from PaginationObject, with summary figures added
 * alongside: totals by payment kind, order counts, salary, cashback, debt, prepayment and VAT.
 */
using TelviDor.Domain.Entities.DTO;

namespace TelviDor.Shared.Models
{
    public class ReportPaymentRoot : PaginationObject<ReportPaymentModel>
    {
        public decimal Total { get; set; }

        public decimal TotalIfDiscountDoesntExist { get; set; }

        public decimal TotalCash { get; set; }

        public decimal TotalCard { get; set; }

        public decimal TotalExternalAmount { get; set; }

        public int OrdersCount { get; set; }

        public decimal WorkerTotalSalary { get; set; }

        public decimal PersonalWorkerOrderTotal { get; set; }

        public decimal Cashback { get; set; }

        public decimal DebtTotal { get; set; }
        public decimal PayedDebtTotal { get; set; }
        public decimal TotalRegos { get; set; }
        public decimal PrePaymentTotal { get; set; }
        public int RegosOrdersCount { get; set; }
        public decimal VATTotal { get; set; }
    }
}
