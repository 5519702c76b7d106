/*
 * Response shapes: a stock shortfall item, a product price, a KDS item list with its sequence, and
 * a full shift summary. They hold values only, and nothing here computes one total from another.
 */
using System;
using System.Collections.Generic;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;

namespace TelviDor.Shared.Responses
{
    /// <summary>
    /// A product that has too little stock for the order.
    /// </summary>
    public record StockErrorItem(int ProductId, string ProductName, decimal Remainder)
    {
        /// <summary>
        /// Prints the name and the remainder, so StockErrorItem(5, "Tea", 2.5m) gives "Tea: 2.5";
        /// as a record it also compares by value.
        /// </summary>
        public override string ToString() => $"{ProductName}: {Remainder}";
    }

    public class ProductResponse
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
    }

    public class KDSItemsResponse
    {
        public IEnumerable<OrderedProductDto> Items { get; set; }
        /// <summary>
        /// Highest outbox sequence of the terminal when the list was read (0 if none).
        /// </summary>
        public long CurrentSequence { get; set; }
    }

    /// <summary>
    /// Summary of one worker shift.
    /// </summary>
    public class ShiftOverallResponse
    {
        /// <summary>
        /// Closed is a plain DateTime, not nullable, so every summary carries a closing time value.
        /// </summary>
        public int Id { get; set; }
        public DateTime Created { get; set; }
        public string CreatedBy { get; set; }
        public DateTime Closed { get; set; }
        public string ClosedBy { get; set; }
        public decimal CashBeforeOpeningShift { get; set; }
        public decimal CashAfterClosedShift { get; set; }
        public decimal Debt { get; set; }
        public decimal PayedDebt { get; set; }
        public decimal DeliveryPrice { get; set; }
        public int TotalOrdersCount { get; set; }
        public IEnumerable<OrdersCountOrderType> OrdersCountOrderTypes { get; set; }
        /// <summary>
        /// This flag pairs with StayOpenedOrderTotal, and the total is carried whether or not the
        /// flag is set.
        /// </summary>
        public bool DisplayStayOpenedOrderTotal { get; set; }
        public decimal StayOpenedOrderTotal { get; set; }
        public decimal TotalServicePercentage { get; set; }
        public decimal TotalReturnedPrePayment { get; set; }
        public decimal TotalPrePayment { get; set; }
        public decimal TotalOutcome { get; set; }
        public decimal TotalIncome { get; set; }
        public decimal TotalCollection { get; set; }
        /// <summary>
        /// Per-payment-type amounts and category lists are carried as sequences, separate from the
        /// scalar totals.
        /// </summary>
        public IEnumerable<PaymentAmountAndType> PaymentsAmount { get; set; }
        public decimal TotalCancel { get; set; }
        public IEnumerable<CategoryMin> RemovedProducts { get; set; }
        public decimal TotalAmountInCurrentShift { get; set; }
        public decimal AmountInCashbox { get; set; }
        public IEnumerable<CategoryMin> Categories { get; set; }
        public decimal TotalRevenue { get; set; }
        public decimal TotalBonus { get; set; }
        public IEnumerable<ShiftServiceItemDto> ShiftServiceItems { get; set; }
        /// <summary>
        /// TotalServiceItem sits beside ShiftServiceItems and is not computed from them here.
        /// </summary>
        public decimal TotalServiceItem { get; set; }
    }
}
