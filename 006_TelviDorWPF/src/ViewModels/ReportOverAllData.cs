/*
 * Holds the figures of an overall report as settable decimal and count properties, plus three
 * sequences for payments, product counts and order types. Only ProductsRevenue is computed, from
 * two of the stored totals, so it always reflects whatever values were last assigned to them.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities.OverallReport;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;

namespace TelviDor.WPF.ViewModels
{
    public class ReportOverAllData
    {
        public decimal OpenedOrdersAmount { get; set; }
        public decimal TotalPaymentsAmount { get; set; }
        public decimal OrderPaymentsAmount { get; set; }
        public decimal DebtPaymentsAmount { get; set; }
        public decimal PrePayments { get; set; }
        public decimal RetrunPrePayments { get; set; }
        public decimal ServicePercentageAmount { get; set; }
        public decimal DeliveryPriceAmount { get; set; }
        public int OrdersCount { get; set; }
        public decimal AverageBill { get; set; }
        public decimal CanceledAmount { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal VatTotal { get; set; }
        public decimal TotalBonus { get; set; }
        public decimal TransactionsIncomeAmount { get; set; }
        public decimal TransactionsOutcomeAmount { get; set; }
        public decimal DebtAmount { get; set; }
        public decimal PayedDebtAmount { get; set; }
        public decimal SelfPriceProductsTotal { get; set; }
        public decimal OrderItemsTotal { get; set; }

        /// <summary>
        /// Recomputed on every read and raises no change notification; for example an order items
        /// total of 1500 with a self-price total of 900 gives 600, and the result goes negative
        /// when the self-price total exceeds the items total.
        /// </summary>
        public decimal ProductsRevenue => OrderItemsTotal - SelfPriceProductsTotal;
        public System.Collections.Generic.IEnumerable<ReportOverallPayment> Payments { get; set; }
        public System.Collections.Generic.IEnumerable<ProductCountDto> Products { get; set; }
        public System.Collections.Generic.IEnumerable<ReportOverallOrdersTypeAndAmountDto> OrdersType { get; set; }
    }
}
