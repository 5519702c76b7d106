/*
 * Describes a customer's debt on an order, with amounts, dates, comment, worker name and order
 * number.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class OrderDebtDto
    {
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public string CustomerName { get; set; }
        public decimal DebtAmount { get; set; }
        public decimal PayedAmount { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// Computed on every read, not stored: a debt of 1000 with 400 paid gives 600, and an
        /// overpayment gives a negative value.
        /// </summary>
        public decimal Remainder => DebtAmount - PayedAmount;
        public DateTime? DueDate { get; set; }
        public string Comment { get; set; }
        public string WorkerName { get; set; }
        public string OrderNumber { get; set; }
    }
}
