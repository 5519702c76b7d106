/*
 * A semi-product production document with create, accept and cancel data, a status, optional
 * source and destination warehouses and its SemiProductCreation entries. AcceptedBackingDate
 * reports whether the current local time falls on a later calendar day than the acceptance.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class SemiProductCreationContainer : BaseEntity, INeedSync, IArticul, IStoreRemove
    {
        public DateTime CreatedAt { get; set; }
        public DateTime? AcceptedAt { get; set; }
        public DateTime? CanceledAt { get; set; }
        public SemiProductCreationStatus Status { get; set; }
        public int? FromWarehouseId { get; set; }
        public Warehouse FromWarehouse { get; set; }

        public int? ToWarehouseId { get; set; }
        public Warehouse ToWarehouse { get; set; }

        public int WorkerId { get; set; }
        public Worker Worker { get; set; }
        public int? AcceptedWorkerId { get; set; }

        public Worker AcceptedWorker { get; set; }
        public int? WorkerCanceledId { get; set; }
        public Worker WorkerCanceled { get; set; }

        public ICollection<SemiProductCreation> SemiProductCreationItems { get; set; }

        /// <summary>
        /// Starts true, unlike the NeedSync flags of the other entities here, so a new container is
        /// flagged with no extra code.
        /// </summary>
        public bool NeedSync { get; set; } = true;
        public int ArticulId { get; set; }

        /// <summary>
        /// True only when AcceptedAt is set and now is later and on another calendar date: accepted
        /// at 23:00 and checked at 00:30 the next day gives true; checked at 23:30 the same day
        /// gives false. A null AcceptedAt makes the lifted &gt; false, so &amp;&amp; stops before
        /// .Value could throw.
        /// </summary>
        public bool AcceptedBackingDate()
        {
            //* Проверка на перевыпекания полуфабрикатов
            if (DateTime.Now > AcceptedAt && DateTime.Now.Date != AcceptedAt.Value.Date)
                return true;
            return false;
        }
    }
}
