/*
 * History entry for an account transaction, pointing to it by id and sync GUID, with its own
 * amount, dates, type and state.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class AccountTransactionHistoryDto : IDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime TransactionDate { get; set; }
        public string Comment { get; set; }
        public decimal Amount { get; set; }
        public int TransactionType { get; set; }
        public int State { get; set; }
        /// <summary>
        /// The category and worker references carry a Server suffix, unlike the plain id names in
        /// AccountTransactionDto.
        /// </summary>
        public int PaymentTransactionCategoryItemServerId { get; set; }
        public int? WorkerServerId { get; set; }
        public int? AccountId { get; set; }
        public int? WorkerUpdatedServerId { get; set; }
        public int? AccountTransactionId { get; set; }
        public Guid? AccountTransactionSyncId { get; set; }
        public Guid? SyncId { get; set; }
        public string Url => "account/transaction/history";
    }
}
