/*
 * Settable edit payload for a shift transaction with target id, date, comment, amount, a typed
 * transaction kind, a category item and an optional worker.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace Telvidor.Application.Contract.Models
{
    public class UpdateShiftTransactionDto
    {
        public int TransactionId
        {
            get;
            set;
        }

        public DateTime Date
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public decimal Amount
        {
            get;
            set;
        }

        /// <summary>
        /// A typed enum here, whereas SynchronizationTransaction keeps its type as a plain int.
        /// </summary>
        public PaymentTransactionType TransactionType
        {
            get;
            set;
        }

        public int PaymentTransactionCategoryItemId { get; set; }

        public int? WorkerId
        {
            get;
            set;
        }
    }
}
