/*
 * A stock movement document with creation, acceptance and cancellation times and workers, a status
 * and a type, optional source and destination warehouses, and its lines in MovementItems.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class Movement : BaseEntity
    {
        #region Props
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Nullable, so a movement can carry any status with no accept or cancel time; this type
        /// does not keep these fields in line with Status.
        /// </summary>
        public DateTime? AcceptedAt { get; set; }
        public DateTime? CanceledAt { get; set; }
        public MovementStatus Status { get; set; }
        public MovementType Type { get; set; }
        public int? AcceptedWorkerId { get; set; }
        public Worker AcceptedWorker { get; set; }
        public int? CanceledWorkerId { get; set; }
        public Worker CanceledWorker { get; set; }
        public string Comment { get; set; }

        public int ArticulId { get; set; }
        /// <summary>
        /// Both warehouse ids are nullable, so either end of a movement may be absent.
        /// </summary>
        public int? FromWarehouseId { get; set; }

        public Warehouse FromWarehouse { get; set; }

        public int? ToWarehouseId { get; set; }

        public Warehouse ToWarehouse { get; set; }

        public ICollection<MovementItem> MovementItems { get; set; }
        #endregion
    }
}
