/*
 * Summary of one ingredient's movement in one warehouse. It gives income and outcome totals by
 * quantity and by amount, inventory figures and a remainder. The net quantity and the net amount
 * are computed from the stored totals; everything else is stored.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Models
{
    public class ReportIngredientHistoryDto
    {
        public int IngredientId { get; set; }
        public string IngredientTitle { get; set; }
        public string UnitTypeTitle { get; set; }
        public IEnumerable<IngredientCategory> IngredientCategories { get; set; }

        
        public decimal TotalOutcomeQuantity { get; set; }
        public decimal TotalIncomeQuantity { get; set; }
        /// <summary>
        /// Net quantity, income minus outcome: 10 in and 4 out give 6. The result goes negative
        /// when more went out than came in.
        /// </summary>
        public decimal TotalQuantity => TotalIncomeQuantity - TotalOutcomeQuantity;

        public decimal InventoryQuantity { get; set; }

        public decimal IncomeAmount { get; set; }
        public decimal OutcomeAmount { get; set; }
        /// <summary>
        /// Net amount by the same rule: IncomeAmount 50 and OutcomeAmount 20 give 30.
        /// </summary>
        public decimal TotalAmount => IncomeAmount - OutcomeAmount;
        public decimal InventoryAmount { get; set; }
        /// <summary>
        /// Stored as given; it is not derived from the quantities or amounts above.
        /// </summary>
        public decimal Remainder { get; set; }
        public int WarehouseId { get; set; }
        public string WarehouseTitle { get; set; }
    }
}
