/*
 * Generic key-value setting row whose keys come from the nested Keys constants.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class WebEvnovikSettingsKV : BaseEntity
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public WebEvnovikSettingsKV()
        {

        }

        /// <summary>
        /// Each key equals its constant's own name through nameof, so renaming a constant changes
        /// the stored string. Three keys match the flag names in WebEvnovikSetting.
        /// </summary>
        public static class Keys
        {
            public const string PrintersSynced = nameof(PrintersSynced);
            public const string SyncedOrderServiceItem = nameof(SyncedOrderServiceItem);
            public const string SyncedHallsAndTables = nameof(SyncedHallsAndTables);
            public const string SyncProductsAndCategories = nameof(SyncProductsAndCategories);
        }
    }

}
