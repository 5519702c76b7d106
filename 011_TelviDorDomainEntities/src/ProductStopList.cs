/*
 * Tracks a stop-list entry for one product: whether it is active, the remaining quantity as
 * decimal(16, 5), and the worker and time of the last update.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class ProductStopList : BaseEntity
    {
        public bool IsActive { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Remainder { get; set; }

        public int ProductId { get; set; }
        public virtual Product Product { get; set; }

        public DateTime LastUpdatedAt { get; set; }

        public virtual Worker WorkerUpdated { get; set; }
        public int WorkerUpdatedId { get; set; }
    }
}
