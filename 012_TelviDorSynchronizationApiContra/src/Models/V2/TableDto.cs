/*
 * Describes a table in a hall. It carries both the int HallId and the Guid HallSyncId, its own
 * SyncId, a priority, and deletion and active flags. Url is "table".
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class TableDto : IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int HallId { get; set; }
        public int Priority { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsActive { get; set; }
        public Guid SyncId { get; set; }
        public Guid HallSyncId { get; set; }

        public string Url { get { return "table"; } }
    }
}
