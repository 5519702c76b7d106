/*
 * Two lists of id-to-sync-GUID pairs, one for halls and one for tables; HallSync and TableSync
 * have the same shape but are kept as separate types.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class SyncHallsAndTables
    {
        public IEnumerable<HallSync> Halls { get; set; }
        public IEnumerable<TableSync> Tables { get; set; }
    }

    public class HallSync
    {
        public int Id { get; set; }
        public Guid SyncId { get; set; }
    }

    public class TableSync
    {
        public int Id { get; set; }
        public Guid SyncId { get; set; }
    }
}
