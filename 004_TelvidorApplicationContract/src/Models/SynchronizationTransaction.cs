/*
 * Settable money transaction with amount, comment, type as a raw int, category, source and
 * optional target account, worker and date.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationTransaction
    {
        public int Id
        {
            get;
            set;
        }

        public decimal Amount
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// An int rather than an enum, so any value is accepted.
        /// </summary>
        public int TransactionType
        {
            get;
            set;
        }

        public int CategoryId
        {
            get;
            set;
        }

        public int AccountId
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, unlike AccountId.
        /// </summary>
        public int? ToAccountId
        {
            get;
            set;
        }

        public int WorkerId
        {
            get;
            set;
        }

        public DateTime TransactionDate
        {
            get;
            set;
        }
    }
}
