/*
 * An inventory write-off document built on InventoryWriteoffBase with InventoryWriteoffItem as its
 * item type, adding cancellation data, an inventory status, a soft-delete flag, an optional
 * warehouse and a history collection.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class InventoryWriteoff : InventoryWriteoffBase<InventoryWriteoffItem>
    {
        public DateTime? CanceledAt { get; set; }
        public int? CanceledWorkerId { get; set; }
        public Worker CanceledWorker { get; set; }
        public InventoryStatus InventoryStatus { get; set; }
        public bool IsDeleted { get; set; }

        public int? WarehouseId { get; set; }

        public Warehouse Warehouse { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until something assigns or loads it.
        /// </summary>
        public ICollection<InventoryWriteoffHistory> InventoryWriteoffHistories { get; set; }
    }
}
