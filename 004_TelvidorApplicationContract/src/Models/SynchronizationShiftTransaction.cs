/*
 * Settable cash movement within a shift with amount, comment, worker and date. Unlike
 * SynchronizationTransaction, it has no type or account fields.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationShiftTransaction
    {
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// Neither the sign nor the range of Amount is checked.
        /// </summary>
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
