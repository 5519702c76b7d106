/*
 * Keyless row shapes for the results of report and stock queries. The context registers each class
 * with HasNoKey, so EF Core can build them from SQL results but never tracks, inserts or updates
 * them. Property names have to match the column names the query returns.
 */
using System;

namespace TelviDor.Infrastructure.Context
{
    /// <summary>
    /// IngredientId and WarehouseId act as the logical key, since there is no entity key.
    /// Quantities and amounts are decimal, so fractional stock and money stay exact.
    /// </summary>
    public class IngredientMovementAggregate
    {
        public int IngredientId { get; set; }
        public int WarehouseId { get; set; }
        public decimal IncomeQuantity { get; set; }
        public decimal OutcomeQuantity { get; set; }
        public decimal IncomeAmount { get; set; }
        public decimal OutcomeAmount { get; set; }
        public decimal InventoryCount { get; set; }
        public decimal Remainder { get; set; }
    }


    public class ReportIngredientHistoryDetailDto2
    {
        public DateTime Date { get; set; }
        public int Type { get; set; }
        public decimal Income { get; set; }
        public decimal Outcome { get; set; }
        public int Id { get; set; }
        public decimal SelfPrice { get; set; }
        public int WarehouseId { get; set; }
        public string WarehouseTitle { get; set; }
        
    }

    /// <summary>
    /// Each row holds the totals for one ReportDay, split into Cash, Card and Cashless.
    /// </summary>
    public class ReportPaymentAggregation
    {
        public DateTime ReportDay { get; set; }
        public decimal Cash { get; set; }
        public decimal Card { get; set; }
        public decimal Cashless { get; set; }
    }

    public class ReportDebtAggregation
    {
        public DateTime ReportDay { get; set; }
        public decimal Debt { get; set; }
        public decimal PayedDebt { get; set; }
    }

    public class ReportPersonalOrderAggregation
    {
        public DateTime ReportDay { get; set; }
        public decimal Total { get; set; }
    }

}
