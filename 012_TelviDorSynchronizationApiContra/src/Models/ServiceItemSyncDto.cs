/*
 * Sync mapping for a service item: its local id, articul id and sync GUID, plus the same
 * id-to-GUID pairing for each of its intervals.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class ServiceItemSyncDto
    {
        public int Id { get; set; }
        public int ArticulId { get; set; }
        public Guid SyncId { get; set; }
        public IEnumerable<ServiceItemIntervalSyncDto> ServiceItemIntervals { get; set; }
    }

    public class ServiceItemIntervalSyncDto
    {
        public int Id { get; set; }
        public Guid SyncId { get; set; }
    }
}
