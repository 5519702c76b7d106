/*
 * Records one write-off of an ingredient quantity from a warehouse by a worker. It has an int
 * Status, optional cancel data, and a decimal IngredientSelfPrice carried on the record itself.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class IngredientWriteoffDto : IDto
    {
        public int Id { get; set; }

        public int WarehouseId { get; set; }

        public DateTime WriteoffAt { get; set; }

        public int WorkerId { get; set; }

        public int IngredientId { get; set; }

        public decimal WriteoffCount { get; set; }

        public int Status { get; set; }

        /// <summary>
        /// WorkerCanceledId and CanceledAt are separate nullable fields, and nothing here keeps
        /// them in step.
        /// </summary>
        public int? WorkerCanceledId { get; set; }

        public DateTime? CanceledAt { get; set; }

        public string Comment { get; set; }

        public decimal IngredientSelfPrice { get; set; }
        public string Url => "IngredientWriteoff";
    }
}
