/*
 * Entity recording a worker's creation event, with its creation time, an optional cancellation
 * time, a cancel flag and its item lines. CanceledAt and IsCanceled are separate fields, and
 * nothing here keeps them in step.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class IngredientCreation : BaseEntity
    {
        public DateTime CreatedAt { get; set; }

        public DateTime? CanceledAt { get; set; }

        public bool IsCanceled { get; set; }

        public int WorkerId { get; set; }
        public Worker Worker { get; set; }

        /// <summary>
        /// Nullable, so this second worker link may be absent.
        /// </summary>
        public int? WorkerDeletedId { get; set; }
        public Worker WorkerDeleted { get; set; }

        public ICollection<IngredientCreationItem> SemiProductCreationItems { get; set; }
    }
}
