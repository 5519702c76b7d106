/*
 * Records one timed stretch of an OrderServiceItem. It is priced under a tariff and an optional
 * tariff modification, with start, optional completion and elapsed time, plus cancellation
 * details.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class OrderServiceItemInterval : BaseEntity
    {
        public Guid SyncId { get; set; } = Guid.NewGuid();
        /// <summary>
        /// Cost, Price and ModificationPrice are stored as decimal(16, 5), for example 12.50000.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Cost { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal ModificationPrice { get; set; }

        public DateTime StartedAt { get; set; }
        /// <summary>
        /// Nullable, so an interval row can exist without a completion time, while StartedAt is
        /// always required.
        /// </summary>
        public DateTime? CompletedAt { get; set; }
        public TimeSpan ElapsedTime { get; set; }

        public int OrderServiceItemId { get; set; }
        public OrderServiceItem OrderServiceItem { get; set; }

        public int TariffId { get; set; }
        public Tariff Tariff { get; set; }

        /// <summary>
        /// Optional, unlike TariffId, so an interval can be priced by its tariff alone.
        /// </summary>
        public int? TariffModificationId { get; set; }
        public TariffModification TariffModification { get; set; }

        public bool IsCanceled { get; set; }
        public int? CanceledWorkerId { get; set; }
        public Worker CanceledWorker { get; set; }
        public DateTime? CanceledAt { get; set; }
    }
}
