/*
 * Report row for one payment transaction. It holds the amount, type, comment, time, the
 * transaction's category and category item, the worker who created it and, optionally, the worker
 * it is assigned to.
 */
using System;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;

namespace TelviDor.Shared.Models
{
    public class PaymentTransactionReport
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public string Comment { get; set; }
        public decimal Amount { get; set; }
        public PaymentTransactionType PaymentTransactionType { get; set; }
        
        public PaymentTransactionCategoryItemDto PaymentTransactionCategoryItem { get; set; }
        public PaymentTransactionCategoryDto PaymentTransactionCategory { get; set; }

        public int CreatedWorkerId { get; set; }

        public string CreatedWorkerName { get; set; }

        /// <summary>
        /// Nullable, unlike CreatedWorkerId: a transaction may have no assignee, and
        /// AssignedToWorkerName pairs with this id.
        /// </summary>
        public int? AssignedToWorkerId { get; set; }
        
        public string AssignedToWorkerName { get; set; }
    }
}
