/*
 * One income or outcome entry in an ingredient's history for one warehouse, with its self price,
 * date and type. Its total is derived from whichever quantity applies.
 */
using System;

namespace TelviDor.Shared.Models
{
    public class ReportIngredientHistoryDetailDto
    {
        public int Id { get; set; }
        public decimal Outcome { get; set; }
        public decimal Income { get; set; }
        public decimal SelfPrice { get; set; }
        public DateTime Date { get; set; }
        public ReportIngredientHistoryType Type { get; set; }

        /// <summary>
        /// True only when Income is above zero.
        /// </summary>
        public bool IsIncome => Income > 0;

        /// <summary>
        /// Uses Outcome when Income is zero, and Income otherwise. Income 0, Outcome 3 and
        /// SelfPrice 2 give 6; Income 5 gives 10 whatever Outcome is.
        /// </summary>
        public decimal Total => Income == 0 ? SelfPrice * Outcome : SelfPrice * Income;

        public int WarehouseId { get; set; }
        public string WarehouseTitle { get; set; }
    }
}
