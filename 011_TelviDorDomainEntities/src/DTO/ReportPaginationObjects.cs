/*
 * Page containers for report lists. Each derives from PaginationObject<TModel> and adds the totals
 * its report needs. The file also holds two payment-transaction DTOs, one for listing and one for
 * create or update. The totals are plain settable values filled in by whoever builds the page, and
 * nothing here computes or checks them against the page items.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities.DTO
{
    /// <summary>
    /// A page of worker shifts with totals over the whole filtered range.
    /// </summary>
    public class PaginationWorkerShiftObject<TModel> : PaginationObject<TModel>
    {
        /// <summary>
        /// Total, NegativeDiff and PositiveDiff are three independent values with no relation
        /// enforced between them.
        /// </summary>
        public decimal Total { get; set; }
        public decimal NegativeDiff { get; set; }
        public decimal PositiveDiff { get; set; }
    }

    /// <summary>
    /// A page of canceled items with the sum of all of them.
    /// </summary>
    public class PaginationCanceledObject<TModel> : PaginationObject<TModel>
    {
        public decimal TotalAmount { get; set; }
    }

    /// <summary>
    /// A page of ingredient movements with quantities and sums over the whole range.
    /// </summary>
    public class PaginationIngredientMovementObject<TModel> : PaginationObject<TModel>
    {
        /// <summary>
        /// TotalItem is an integer count, while every other field in this page is a decimal
        /// quantity or sum.
        /// </summary>
        public int TotalItem { get; set; }
        /// <summary>
        /// The first group of fields holds quantities (stock before, in, write-off, outcome, real
        /// remainder). The ...Sum fields below hold the matching money amounts.
        /// </summary>
        public decimal WasInStock { get; set; }
        public decimal In { get; set; }
        public decimal Writeoff { get; set; }
        public decimal Outcome { get; set; }
        public decimal RealRemain { get; set; }
        public decimal LastPrice { get; set; }
        public decimal WasInStockSum { get; set; }
        public decimal InSum { get; set; }
        public decimal WriteOffSum { get; set; }
        public decimal OutcomeSum { get; set; }
        public decimal RealRemainSum { get; set; }
        /// <summary>
        /// The Total... fields are further aggregates, set independently of the per-movement fields
        /// above.
        /// </summary>
        public decimal TotalIncomeQuantity { get; set; }
        public decimal TotalOutcomeQuantity { get; set; }
        public decimal TotalIncomeAmount { get; set; }
        public decimal TotalOutcomeAmount { get; set; }
        public decimal TotalAmount { get; set; }
    }

    /// <summary>
    /// Income page with a summed quantity and a summed amount.
    /// </summary>
    public class PaginationIncomeObject<TModel> : PaginationObject<TModel>
    {
        public decimal TotalQuantity { get; set; }
        public decimal TotalAmount { get; set; }
    }

    /// <summary>
    /// Transaction page with separate income and outcome totals and a combined Total, all set by
    /// the builder.
    /// </summary>
    public class PaginationObjectTransactionObject<TModel> : PaginationObject<TModel>
    {
        public decimal TotalIncome { get; set; }
        public decimal TotalOutcome { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// A page of pre-orders; rejected pre-orders are left out of the totals.
    /// </summary>
    public class PaginationPreOrderObject<TModel> : PaginationObject<TModel>
    {
        public decimal Total { get; set; }
        public decimal PrePaymentTotal { get; set; }
        public decimal ReturnedPrePaymentTotal { get; set; }
    }

    /// <summary>
    /// Service page carrying a single decimal total.
    /// </summary>
    public class PaginationServiceObject<TModel> : PaginationObject<TModel>
    {
        public decimal Total { get; set; }
    }

    /// <summary>
    /// Generic page carrying a single decimal total, for reports that need nothing more.
    /// </summary>
    public class PaginationObjectAndTotal<TModel> : PaginationObject<TModel>
    {
        public decimal Total { get; set; }
    }

    /// <summary>
    /// Integer counters of failed and successful entries rather than money sums, unlike the other
    /// pages.
    /// </summary>
    public class PaginationObjectSmsLog<TModel> : PaginationObject<TModel>
    {
        public int TotalFailedCount { get; set; }
        public int TotalSuccessSuccess { get; set; }
    }

    /// <summary>
    /// A payment transaction as the transaction list shows it.
    /// </summary>
    public class PaymentTransactionsDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public decimal Amount { get; set; }
        public string Comment { get; set; }
        public PaymentTransactionType PaymentTransactionType { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public int PaymentTransactionCategoryItemId { get; set; }
        /// <summary>
        /// Serializers match this property by its exact name, so the spelling is part of the
        /// contract.
        /// </summary>
        public string PaymentTransactionCategoryItemTilte { get; set; }
        public string CategoryTitle { get; set; }
        /// <summary>
        /// CreatedWorkerId is required, while the assignee below is optional and may be null along
        /// with its name.
        /// </summary>
        public int CreatedWorkerId { get; set; }
        public string CreatedWorkerName { get; set; }
        public int? AssignedToWorkerId { get; set; }
        public string AssignedToWorkerName { get; set; }
    }

    /// <summary>
    /// Write-side counterpart of PaymentTransactionsDto. It has the same ids, amount, type and
    /// method, but none of the display names for category item, category, creator and assignee.
    /// </summary>
    public class CreateUpdatePaymentTransactionDto
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public decimal Amount { get; set; }
        public string Comment { get; set; }
        public PaymentTransactionType PaymentTransactionType { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public int PaymentTransactionCategoryItemId { get; set; }
        public int CreatedWorkerId { get; set; }
        public int? AssignedToWorkerId { get; set; }
    }
}
