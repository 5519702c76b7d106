/*
 * Provider-facing data shapes: a provider with its balance and contact details, a payment to
 * record against a provider, the payment transactions and incomes listed for one, and a
 * debit/credit statement. ProviderDebitCreditData wraps a ProviderDto together with opening and
 * closing balances, credit and debit totals, and one ProviderDebitCreditTransaction row per
 * transaction. Nothing here computes or checks these values; they are filled by whichever code
 * builds the statement.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// Its identity and any other shared entity members come from BaseEntity rather than being
    /// declared here.
    /// </summary>
    public class ProviderDto : BaseEntity
    {
        public string ProviderName { get; set; }

        public decimal Balance { get; set; }

        public string PhoneNumber { get; set; }

        public string OrganizationName { get; set; }
    }

    public class ProviderPaymentDto
    {
        public int AccountId { get; set; }

        public int ProviderId { get; set; }

        public decimal Amount { get; set; }

        public System.DateTime Date { get; set; }

        public string Comment { get; set; }
    }

    public class ProviderPaymentTransactionDto
    {
        public int Id { get; set; }

        public string WorkerName { get; set; }

        public decimal Amount { get; set; }

        public System.DateTime CreatedAt { get; set; }

        public string Comment { get; set; }

        public string Account { get; set; }

        public TransactionState State { get; set; }

        /// <summary>
        /// Recomputed from State on each read, so it cannot drift from State; only
        /// TransactionState.Canceled yields true.
        /// </summary>
        public bool IsCanceled => State == TransactionState.Canceled;

    }

    public class ProviderIncomeDto
    {
        public int IncomeId { get; set; }

        public string Warehouse { get; set; }

        public System.DateTime IncomeDate { get; set; }

        public decimal Amount { get; set; }

        public IncomeStatus Status { get; set; }
    }

    /// <summary>
    /// The class only holds the balances and totals as given and enforces no relation between them.
    /// </summary>
    public class ProviderDebitCreditData
    {
        public ProviderDto Provider { get; set; }

        public decimal BalanceBefore { get; set; }

        public decimal BalanceAfter { get; set; }

        public decimal Credit { get; set; }

        public decimal Debit { get; set; }

        /// <summary>
        /// Null unless assigned; consumers should not assume an empty sequence.
        /// </summary>
        public IEnumerable<ProviderDebitCreditTransaction> Transactions { get; set; }
    }

    public class ProviderDebitCreditTransaction
    {
        public int TransactionId { get; set; }

        public DateTime Date { get; set; }

        public decimal Debit { get; set; }

        public decimal Credit { get; set; }
    }
}
