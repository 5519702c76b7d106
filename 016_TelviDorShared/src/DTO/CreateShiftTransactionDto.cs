/*
 * Carries a money transaction within a shift: its time, amount, comment, transaction type,
 * category item id and worker.
 */
using System;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class CreateShiftTransactionDto
    {
        public DateTime CreatedAt { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Nothing here constrains the sign of the amount; the transaction type is held separately.
        /// </summary>
        public decimal Amount { get; set; }

        public PaymentTransactionType TransactionType { get; set; }

        public int PaymentTransactionCategoryItemId { get; set; }

        public int WorkerId { get; set; }
    }
}
