/*
 * Carries an account transaction to create or update: its id, amount, time, comment, type,
 * category item, worker and account.
 */
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO
{
    public class CreateUpdateAccountTransactionDto
    {
        public int Id { get; set; }

        public decimal Amount { get; set; }

        public DateTime CreatedAt { get; set; }

        public string Comment { get; set; }

        public PaymentTransactionType TransactionType { get; set; }

        public int PaymentTransactionCategoryItemId { get; set; }

        public int WorkerId { get; set; }

        public int AccountId { get; set; }

        /// <summary>
        /// An optional second account id beside AccountId; null leaves it unset.
        /// </summary>
        public int? ToAccountId { get; set; }
    }
}
