/*
 * Records a stop-list document created by a worker, with its items, a ReadyProductDocumentState
 * and cancellation data. CanceledAt and CanceledWorkerId are nullable, so a document that has not
 * been cancelled can leave them empty.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class StopListDocument : BaseEntity
    {
        public ReadyProductDocumentState State { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? CanceledAt { get; set; }
        public int? CanceledWorkerId { get; set; }
        public virtual Worker CanceledWorker { get; set; }

        public int WorkerId { get; set; }
        public virtual Worker Worker { get; set; }
        public virtual ICollection<StopListDocumentItem> StopListDocumentItems { get; set; }
    }
}
