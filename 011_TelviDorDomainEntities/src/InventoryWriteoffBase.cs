/*
 * Shared shape for write-off documents: creation time, worker, comment, ArticulId, sync flag and
 * an item collection whose element type T each subclass chooses.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class InventoryWriteoffBase<T> : BaseEntity, IArticul, INeedSync
    {
        public DateTime CreatedAt { get; set; }
        public int WorkerId { get; set; }
        public Worker Worker { get; set; }
        public string Comment { get; set; }
        public int ArticulId { get; set; }

        public ICollection<T> Items { get; set; }
        public bool NeedSync { get; set; }
    }
}
