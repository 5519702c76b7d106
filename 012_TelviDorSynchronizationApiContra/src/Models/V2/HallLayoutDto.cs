/*
 * Describes one layout of a hall, tied to it by HallSyncId. It has a nested size setting, a list
 * of elements and a list of terminal ids excluded from it.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class HallLayoutDto : IDto
    {
        public int Id { get; set; }
        public System.DateTime CreatedAt { get; set; }
        /// <summary>
        /// Nullable, unlike CreatedAt, so a payload may omit it.
        /// </summary>
        public DateTime? LastUpdatedAt { get; set; }
        public Guid SyncId { get; set; }
        public Guid HallSyncId { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public IEnumerable<int> ExcludeTerminalsId { get; set; }
        public HallLayoutSettingDto HallLayoutSetting { get; set; }
        public IEnumerable<HallLayoutElementDto> Elements { get; set; }

        public string Url => "hallLayout";
    }
}
