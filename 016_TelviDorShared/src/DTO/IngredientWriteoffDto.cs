/*
 * One ingredient write-off from a warehouse, with worker, comment, date, count and status.
 */
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO
{
    public class IngredientWriteoffDto
    {
        public int Id { get; set; }
        public IngredientDto Ingredient { get; set; }
        public int WorkerId { get; set; }
        public string Comment { get; set; }
        public string WorkerName { get; set; }
        public DateTime WriteoffAt { get; set; }
        public decimal WriteoffCount { get; set; }
        public WriteoffStatus Status { get; set; }
        /// <summary>
        /// For example, SelfPrice 4.5 and WriteoffCount 2 give 9.
        /// </summary>
        public decimal Total => SelfPrice * WriteoffCount;
        /// <summary>
        /// Only an Active write-off reports that it can be canceled.
        /// </summary>
        public bool CanCancel => Status == WriteoffStatus.Active;
        public decimal SelfPrice { get; set; }
        public int WarehouseId { get; set; }
        public string WarehouseTitle { get; set; }
    }
}
