/*
 * Account transaction for V2 sync. It holds an amount, dates, type and state codes, the workers
 * and accounts involved, and cancellation data. It also links to a source model by id and sync
 * GUID. Its fixed Url ends in batch.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class AccountTransactionDto : IDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime TransactionDate { get; set; }
        public string Comment { get; set; }
        public decimal Amount { get; set; }
        public int TransactionType { get; set; }
        public int State { get; set; }
        public int PaymentTransactionCategoryItemId { get; set; }
        public int? WorkerId { get; set; }
        public int? AccountId { get; set; }
        public int? WorkerUpdatedId { get; set; }
        public int? ToAccountId { get; set; }
        public int? CanceledWorkerId { get; set; }
        public DateTime? CanceledAt { get; set; }
        /// <summary>
        /// The source model can be referenced by int id, by sync GUID, or both;
        /// TransactionModelType is not nullable and defaults to 0.
        /// </summary>
        public int? TransactionModelId { get; set; }
        public Guid? TransactionModelSyncId { get; set; }
        public int TransactionModelType { get; set; }
        public Guid? SyncId { get; set; }
        /// <summary>
        /// Shifts are referenced only by sync GUID, never by int id.
        /// </summary>
        public Guid? WorkerShiftSyncId { get; set; }
        public Guid? FromWorkerShiftSyncId { get; set; }
        public string Url => "account/transaction/batch";
    }
}
