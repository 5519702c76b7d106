/*
 * Three boolean flags, all false by default, recording whether printers, order service items, and
 * halls and tables are synced.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class WebEvnovikSetting : BaseEntity
    {
        public bool PrintersSynced { get; set; } = false;
        public bool SyncedOrderServiceItem { get; set; } = false;
        public bool SyncedHallsAndTables { get; set; } = false;
    }
}
