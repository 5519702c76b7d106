/*
 * Fields shared by AccountTransaction and AccountTransactionHistory: creation, update and
 * transaction dates, comment, amount, type and state, category, creating and updating workers,
 * account, and sync data.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class AccountTransactionBase : BaseEntity, INeedSync, ISyncable
    {
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime TransactionDate { get; set; }
        public string Comment { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Amount { get; set; }
        public PaymentTransactionType TransactionType { get; set; }
        public TransactionState State { get; set; }

        //Full linked from PaymentTransactionCategory entity
        public int PaymentTransactionCategoryItemId { get; set; }
        public PaymentTransactionCategoryItem PaymentTransactionCategoryItem { get; set; }

        /// <summary>
        /// In Database it has to be nullable, because Data seedding
        /// </summary>
        public int? WorkerId { get; set; }
        public Worker Worker { get; set; }

        public int ArticulId { get; set; }
        public bool NeedSync { get; set; }
        /// <summary>
        /// Each new instance gets a fresh Guid from the initializer. A value loaded from storage or
        /// assigned later replaces it, and the type still allows null.
        /// </summary>
        public Guid? SyncId { get; set; } = Guid.NewGuid();
        public int? AccountId { get; set; }
        public Account Account { get; set; }

        public int? WorkerUpdatedId { get; set; }
        public Worker WorkerUpdated { get; set; }
        /// <summary>
        /// Maps to the PostgreSQL system column xmin of type xid, which the database changes on
        /// every row update, so the value follows the row's version.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("xmin", TypeName = "xid")]
        public uint Version { get; set; }
    }
}
