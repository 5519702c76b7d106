/*
 * Summarises one order for payment detail reports: totals split by card and cash, discounts,
 * service charge, debt, cashback, workers, timestamps, and its PaymentDetailModel lines.
 */
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    /// <summary>
    /// Shares OrderType and IsCallCenter with CategoryDetailReport, which implements the same
    /// interface.
    /// </summary>
    public class PaymentDetailRoot: IHaveOrderTypeAndCallCenter
    {
        public decimal Total { get; set; }
        public decimal TotalCard { get; set; }
        public decimal TotalCash { get; set; }
        public decimal PayedTotal { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal DiscountPercent { get; set; }
        public decimal DiscountAmount { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public string CustomerAddress { get; set; }
        public string OrderNumber { get; set; }
        public decimal ServiceTotal { get; set; }
        public decimal ServicePercentage { get; set; }
        public string CompId { get; set; }
        public decimal Change { get; set; }
        public string CreatedWorkerFIO { get; set; }
        public string ClosedWorkerFIO { get; set; }
        public bool Canceled { get; set; }

        public DateTime Created { get; set; }


        /// <summary>
        /// Non-nullable: if it is never assigned, it holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime Closed { get; set; }
        public bool IsCallCenter { get; set; }
        public OrderType OrderType { get; set; }
        public decimal DeliverPrice { get; set; }
        /// <summary>
        /// HasDebt is stored separately from DebtAmount and PayedDebtAmount, and nothing here keeps
        /// them consistent.
        /// </summary>
        public bool HasDebt { get; set; }
        public decimal DebtAmount { get; set; }
        public decimal PayedDebtAmount { get; set; }

        public decimal Cashback { get; set; }
        /// <summary>
        /// Both shift ids are nullable, so a row may carry neither.
        /// </summary>
        public int? ShiftId { get; set; }
        public int? WorkerShiftId { get; set; }
        public IEnumerable<PaymentDetailModel> PaymentDetails { get; set; }
    }
}
