/*
 * Describes an inventory count for a warehouse and its history records. InventoryDto and
 * InventoryHistoryDto both hold InventoryItemDto lines, and a history record points back through
 * InventoryId.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class InventoryDto : IDto
    {
        /// <summary>
        /// JsonIgnore keeps this route out of serialized output. InventoryHistoryDto's Url lacks
        /// the attribute, so Newtonsoft does write that one.
        /// </summary>
        [JsonIgnore]
        public string Url => "inventory";
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public int WorkerServerId { get; set; }
        public string Comment { get; set; }
        public DateTime? CanceledAt { get; set; }
        public int? CanceledWorkerServerId { get; set; }
        /// <summary>
        /// Held as an int rather than an enum, unlike IncomeDto.IncomeStatus, so any value passes
        /// unchecked.
        /// </summary>
        public int InventoryStatus { get; set; }
        public int WarehouseId { get; set; }
        public IEnumerable<InventoryItemDto> Items { get; set; }

    }

    /// <summary>
    /// Has no route. ActualCount, WarehouseCount and WriteoffCount are independent fields, and
    /// nothing here computes one from another.
    /// </summary>
    public class InventoryItemDto
    {
        public int Id { get; set; }
        public decimal IngredientSelfPrice { get; set; }
        public decimal ActualCount { get; set; }
        public decimal WarehouseCount { get; set; }
        public decimal WriteoffCount { get; set; }
        public int IngredientServerId { get; set; }
        public int ArticulId { get; set; }

    }

    public class InventoryHistoryDto : IDto
    {
        public int Id { get; set; }
        public int InventoryId { get; set; }
        public DateTime CreatedAt { get; set; }
        public int? WorkerId { get; set; }
        public string Comment { get; set; }
        public IEnumerable<InventoryItemDto> Items { get; set; }
        public string Url => "inventory/history";
    }
}
