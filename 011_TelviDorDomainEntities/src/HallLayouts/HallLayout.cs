using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A drawn plan of a hall. Only one layout per hall and screen size is active; terminals in
    /// ExcludeTerminalsId do not show it.
    /// </summary>
    public class HallLayout : BaseEntity, INeedSync
    {
        public int HallId { get; set; }
        public Hall Hall { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? LastUpdatedAt { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public IEnumerable<int> ExcludeTerminalsId { get; set; }
        public bool NeedSync { get; set; }
        public Guid SyncId { get; set; } = Guid.NewGuid();

        public HallLayoutSetting HallLayoutSetting { get; set; }
        public ICollection<HallLayoutElement> HallLayoutElements { get; set; }
    }
}
