/*
 * Describes ingredient consumption tied to an order or to a worker's personal order. Each item
 * line records loss, total consumption and cost. OrderOutcomeContainer wraps a list of these.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class OrderOutcomeDto : IDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Both links are nullable, and nothing here requires exactly one of them to be set.
        /// </summary>
        public int? OrderId { get; set; }

        public int? WorkerPersonalOrderId { get; set; }

        public IEnumerable<OrderOutcomeItemDto> Items { get; set; }

        /// <summary>
        /// Held as a raw int with no enum type.
        /// </summary>
        public int Entity { get; set; }

        public string Url => "orderOutcome/array";
    }

    public class OrderOutcomeItemDto
    {
        public int Id { get; set; }

        public decimal LossCount { get; set; }

        public decimal TotalConsumeCount { get; set; }

        public decimal SelfPrice { get; set; }

        public int IngredientId { get; set; }

        public int? WarehouseId { get; set; }
    }

    public class OrderOutcomeContainer
    {
        public List<OrderOutcomeDto> OrderOutComes { get; set; }
    }
}
