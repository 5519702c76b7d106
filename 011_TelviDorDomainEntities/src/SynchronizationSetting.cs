/*
 * Holds the sync target Url, a CanSync flag and one boolean per data area to sync.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class SynchronizationSetting : BaseEntity
    {
        public string Url { get; set; }
        public bool CanSync { get; set; }

        #region SyncProperties
        /// <summary>
        /// Each area flag is independent; nothing in this type ties them to CanSync.
        /// </summary>
        public bool FillTable { get; set; }
        public bool SyncCategoriesAndProducts { get; set; }

        public bool SyncIngredeints { get; set; }

        public bool SyncRecipesAndItems { get; set; }

        public bool SyncWorkers { get; set; }

        public bool SyncOrders { get; set; }

        public bool SyncCustomersAndAddressess { get; set; }

        public bool SyncHallsAndTables { get; set; }

        public bool SyncProviders { get; set; }

        public bool SyncIncomesAndItems { get; set; }

        public bool SyncShifts { get; set; }
        #endregion
    }
}
