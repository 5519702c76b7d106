/*
 * Stock income document recording who created it and who cancelled it, and when. It also holds its
 * status, an optional provider and target warehouse, and the IncomeItem lines it contains.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class Income : BaseEntity, INeedSync, IArticul
    {
        public string Title { get; set; }
        public DateTime Created { get; set; }
        public DateTime? CanceledAt { get; set; }
        public int WorkerId { get; set; }
        public int? WorkerCanceledId { get; set; }
        public bool NeedSync { get; set; }

        public Worker Worker { get; set; }
        public Worker WorkerCanceled { get; set; }

        public IncomeStatus IncomeStatus { get; set; }
        public ICollection<IncomeItem> IncomeItems { get; set; }

        public int? ProviderId { get; set; }
        public Provider Provider { get; set; }
        public int ArticulId { get; set; }

        public int? WarehouseId { get; set; }
        public Warehouse Warehouse { get; set; }
        public DidoxDocument DidoxDocument { get; set; }

        /// <summary>
        /// Returns true only when Created is before the current local time and falls on an earlier
        /// calendar day; a time later today or in the future gives false.
        /// </summary>
        public bool IncomeBackDate()
        {
            if (DateTime.Now > this.Created)
            {
                // Compares dates only: Created at 23:59 yesterday with now at 00:01 gives 1 day,
                // so true; Created at 00:01 today gives 0, so false.
                int CountDayAfter = (DateTime.Now.Date - this.Created.Date).Days;

                return CountDayAfter > 0;
            }

            return false;

        }
    }
}
