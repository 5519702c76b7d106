/*
 * Table in a hall, with a title, priority, channel id, deleted and active flags, an optional
 * service and a SyncId that identifies it across copies.
 */
using System;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class TableModel : BaseEntity, INeedSync, ISyncable
    {
        /// <summary>
        /// Each new instance gets a fresh SyncId; Clone overwrites it with the source's value.
        /// </summary>
        public Guid SyncId { get; set; } = Guid.NewGuid();
        public string Title { get; set; }
        public Hall Hall { get; set; }
        public int HallId { get; set; }
        public int Priority { get; set; }
        public bool IsDeleted { get; set; }
        public int ChannelId { get; set; }
        public bool NeedSync { get; set; }
        public bool IsActive { get; set; }
        public int? ServiceId { get; set; }
        public Service Service { get; set; }

        /// <summary>
        /// Clone copies the scalar fields and a cloned Hall (null stays null), but leaves NeedSync
        /// false and Service null, so callers that need those must set them on the copy.
        /// </summary>
        public TableModel Clone()
        {
            return new TableModel
            {
                HallId = HallId,
                Hall = Hall?.Clone(),
                Id = Id,
                Title = Title,
                Priority = Priority,
                IsDeleted = IsDeleted,
                ServiceId = ServiceId,
                SyncId = SyncId,
                IsActive = IsActive,
                ChannelId = ChannelId
            };
        }
    }
}
