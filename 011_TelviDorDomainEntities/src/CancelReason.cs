using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A reason chosen when an order or an order line is canceled. ShouldWriteOffStock is the
    /// default for whether the canceled products are still taken from stock.
    /// </summary>
    public class CancelReason : BaseEntity, INeedSync
    {
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool ShouldWriteOffStock { get; set; }
        public bool RequiresComment { get; set; }
        public bool IsDeleted { get; set; }
        public int? AccountId { get; set; }
        public Account Account { get; set; }
        public bool NeedSync { get; set; }
        public Guid SyncId { get; set; } = Guid.NewGuid();
    }
}
