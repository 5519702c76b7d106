/*
 * Records one write-off of an ingredient quantity by a worker, with a status, optional
 * cancellation data, the ingredient self price kept on the record and an optional warehouse.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class IngredientWriteoff : BaseEntity, INeedSync, IArticul
    {
        public DateTime WriteoffAt { get; set; }
        public int WorkerId { get; set; }
        public Worker Worker { get; set; }
        public int IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }

        /// <summary>
        /// Precision 16 with scale 5 leaves 11 digits before the point and 5 after, so a count like
        /// 2.123456 cannot keep its sixth decimal.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal WriteoffCount { get; set; }
        public WriteoffStatus Status { get; set; }
        public bool IsDeleted { get; set; }
        public Worker WorkerCanceled { get; set; }
        /// <summary>
        /// Nullable, so a write-off can exist with no canceling worker or time; nothing in this
        /// type keeps these in line with Status.
        /// </summary>
        public int? WorkerCanceledId { get; set; }
        public DateTime? CanceledAt { get; set; }
        public string Comment { get; set; }
        public int ArticulId { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal IngredientSelfPrice { get; set; }
        public bool NeedSync { get; set; }

        /// <summary>
        /// Nullable, so a write-off may name no warehouse.
        /// </summary>
        public int? WarehouseId { get; set; }

        public Warehouse Warehouse { get; set; }
    }
}
