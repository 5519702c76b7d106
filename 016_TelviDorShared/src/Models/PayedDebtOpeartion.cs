/*
 * One payment made against an order debt, with the paid amount, the debt, the remainder, the
 * customer, the worker who took it, the payment method and the time.
 */
using System;

namespace TelviDor.Shared.Models
{
    public class PayedDebtOpeartion
    {
        public int Id { get; set; }
        public int OrderDebtId { get; set; }
        public decimal PayedDebtAmount { get; set; }
        public decimal DebtAmount { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public string WorkerName { get; set; }
        public int WorkerId { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from DebtAmount and PayedDebtAmount.
        /// </summary>
        public decimal Remainder { get; set; }
        public DateTime Created { get; set; }
        public string PaymentMethodTitle { get; set; }
        public int PaymentMethodId { get; set; }
    }
}
