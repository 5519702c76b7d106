/*
 * Overall-report group: an income or non-income category with its total and per-item amounts.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class TransactionInOverallReport
    {
        public bool IsIncome { get; set; }
        public int CateogorId { get; set; }
        public string CategoryName { get; set; }
        /// <summary>
        /// Stored separately; nothing here sums the item amounts into it.
        /// </summary>
        public decimal TotalAmount { get; set; }
        public IEnumerable<TransactionCategoryItemInOverallReport> Items { get; set; }
    }

    public class TransactionCategoryItemInOverallReport
    {
        public int CateogorItemId { get; set; }
        public string CategoryItemName { get; set; }
        public decimal Amount { get; set; }
    }
}
