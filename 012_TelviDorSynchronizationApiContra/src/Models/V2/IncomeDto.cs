/*
 * Describes one income record for a warehouse together with its item lines. IncomeDto has a route
 * and an IncomeStatus enum, while IncomeItemDto has no route and travels inside IncomeItems.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class IncomeDto : IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// CanceledAt and CanceledWorkerServerId are both nullable, and nothing here keeps them set
        /// or cleared together.
        /// </summary>
        public DateTime? CanceledAt { get; set; }
        public bool IsDeleted { get; set; }
        public int WorkerServerId { get; set; }
        public int WarehouseId { get; set; }
        public int? CanceledWorkerServerId { get; set; }
        public IEnumerable<IncomeItemDto> IncomeItems { get; set; }
        public int? ProviderServerId { get; set; }
        public IncomeStatus IncomeStatus { get; set; }
        public string Url => "income";
    }

    public class IncomeItemDto
    {
        public int Id { get; set; }
        public decimal Count { get; set; }
        public decimal TotalCount { get; set; }
        public decimal IngredientMaxPrice { get; set; }
        public int IngredientServerId { get; set; }
        /// <summary>
        /// Nullable, unlike IngredientServerId, so an item may carry no packing reference.
        /// </summary>
        public int? PackingServerId { get; set; }
        public int IncomeId { get; set; }
        public decimal Price { get; set; }
        public int ArticulId { get; set; }
    }
}
