/*
 * Records that an entity of a given name and id was removed, with the removal time and a sync
 * flag.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    public class RemovedEntity : BaseEntity, INeedSync
    {
        public int EntityId { get; set; }
        public string Entity { get; set; }
        public DateTime RemovedAt { get; set; }
        public bool NeedSync { get; set; }
    }
}
