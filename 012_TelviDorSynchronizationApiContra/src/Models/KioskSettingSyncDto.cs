/*
 * Settings payload for a kiosk. It combines UI settings, packaging rules, a media list with
 * duration and priority per item, and product suggestion lists.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Kiosk settings kept in the cloud; products are referenced by their SyncId.
    /// </summary>
    public class KioskSettingSyncDto
    {
        public KioskUISettingDto KioskUISetting { get; set; }
        public KioskPackageSettingSyncDto PackageSetting { get; set; }
        public List<KioskMediaSyncDto> MediaList { get; set; }
        public List<KioskSuggestionProductSyncDto> SuggestionProducts { get; set; }
    }

    public class KioskPackageSettingSyncDto
    {
        public decimal MinimumOrderAmount { get; set; }
        /// <summary>
        /// Nullable, so no package product may be chosen at all.
        /// </summary>
        public Guid? ProductPackageSyncId { get; set; }
        /// <summary>
        /// Product SyncIds listed here are a separate set from the single ProductPackageSyncId.
        /// </summary>
        public List<Guid> AutoAddOnePackageProductSyncIds { get; set; }
    }

    public class KioskMediaSyncDto
    {
        public string Path { get; set; }
        /// <summary>
        /// Hash travels alongside Path for each media item.
        /// </summary>
        public string Hash { get; set; }
        public KioskMediaType MediaType { get; set; }
        public int Duration { get; set; }
        public int Priority { get; set; }
    }

    public class KioskSuggestionProductSyncDto
    {
        public Guid ProductSyncId { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Products suggested together with ProductSyncId; IsActive switches the whole entry on or
        /// off.
        /// </summary>
        public List<Guid> SuggestionProductSyncIds { get; set; }
    }
}
