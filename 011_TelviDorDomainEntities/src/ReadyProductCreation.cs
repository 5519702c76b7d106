/*
 * Batch of ready products made by one worker at a recorded time, holding its item lines.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class ReadyProductCreation : BaseEntity
    {
        public DateTime Created { get; set; }

        public int WorkerId { get; set; }
        public Worker Worker { get; set; }

        public ICollection<ReadyProductCreationItem> ReadyProductCreationItems { get; set; }
    }
}
