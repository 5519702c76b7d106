/*
 * Holds the detailed summary that WorkerShiftDto nests: shift times, who opened and closed the
 * shift, money totals, order count, average bill and labelled breakdowns. Each figure is an
 * independent settable value, and nothing here computes AverageBill, AmountInCashbox or any total
 * from the others. The four breakdown lists pair a title with a number through TitleAndValue. They
 * use ints for order counts by type and decimals for payments, tax payments and categories. All
 * four lists are null unless assigned.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class WorkerShiftOverallDataDto
    {
        public int Id { get; set; }

        public DateTime Created { get; set; }

        /// <summary>
        /// Closed is a non-nullable DateTime, unlike WorkerShiftDto.ClosedAt, so when unset it
        /// holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime Closed { get; set; }

        public string CreatedBy { get; set; }

        public string ClosedBy { get; set; }

        public decimal TotalAmountInCurrentShift { get; set; }

        public decimal TotalRevenue { get; set; }

        public decimal TotalServicePercentage { get; set; }

        public decimal TotalCancel { get; set; }

        public decimal TotalIncome { get; set; }

        public decimal TotalOutcome { get; set; }

        public decimal TotalCollection { get; set; }

        public decimal TotalLoyaltyDiscount { get; set; }

        public decimal AmountInCashbox { get; set; }

        public decimal Debt { get; set; }

        public decimal PayedDebt { get; set; }

        public decimal CashBeforeOpeningShift { get; set; }

        public decimal CashAfterClosedShift { get; set; }

        public decimal TotalPrePayment { get; set; }

        public decimal TotalReturnedPrePayment { get; set; }

        public decimal StayOpenedOrderTotal { get; set; }

        public decimal DeliveryPrice { get; set; }

        public bool DisplayStayOpenedOrderTotal { get; set; }

        public int TotalOrdersCount { get; set; }

        public decimal SelfPriceProductsTotal { get; set; }

        public decimal OrderItemsTotal { get; set; }

        public decimal ProductsRevenue { get; set; }

        public decimal AverageBill { get; set; }

        public IEnumerable<TitleAndValue<int>> OrdersCountOrderTypes { get; set; }

        public IEnumerable<TitleAndValue<decimal>> PaymentsAmount { get; set; }

        public IEnumerable<TitleAndValue<decimal>> TaxPaymentsAmount { get; set; }

        public IEnumerable<TitleAndValue<decimal>> Categories { get; set; }
    }

    public class TitleAndValue<TValue>
    {
        /// <summary>
        /// There is no parameterless constructor, so a deserializer has to build an instance
        /// through the title and value parameters.
        /// </summary>
        public TitleAndValue(string title, TValue value)
        {
            Title = title;
            Value = value;
        }

        public string Title { get; set; }

        public TValue Value { get; set; }
    }
}
