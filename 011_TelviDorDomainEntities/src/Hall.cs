/*
 * Hall with a title, percent, priority, activity and deletion flags, its tables and a sync
 * identifier.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class Hall : BaseEntity, INeedSync
    {
        public string Title { get; set; }
        [Column(TypeName = "decimal(10, 5)")]
        public decimal Percent { get; set; }
        public ICollection<TableModel> TableModels { get; set; }
        public int Priority { get; set; }
        /// <summary>
        /// Each new Hall gets a fresh Guid when it is built; Clone overwrites it with the source
        /// value, so a copy keeps the same SyncId.
        /// </summary>
        public Guid SyncId { get; set; } = Guid.NewGuid();
        public bool IsDeleted { get; set; }
        public bool NeedSync { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Copies only Id, Percent, Title, SyncId, Priority and IsActive; TableModels, IsDeleted
        /// and NeedSync stay at their defaults in the copy.
        /// </summary>
        public Hall Clone()
        {
            return new Hall
            {
                Id = Id,
                Percent = Percent,
                Title = Title,
                SyncId = SyncId,
                Priority = Priority,
                IsActive = IsActive
            };
        }
    }
}
