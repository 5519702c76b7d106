/*
 * Stores a map API token with its type, a daily usage count and limit, creation, reset and
 * last-use times, a disabled flag and a row version.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class YandexMapToken : BaseEntity
    {
         public string Token { get; set; }
        public YandexMapTokenType Type { get; set; }
        public int UsedToday { get; set; }
        /// <summary>
        /// Computed rather than stored: with the default DailyLimit of 1000, UsedToday 999 gives
        /// false and 1000 gives true.
        /// </summary>
        [NotMapped]
        public bool IsLimitExceeded => UsedToday >= DailyLimit;
        public int DailyLimit { get; set; } = 1000;
        public DateTime Created { get; set; } = DateTime.Now;
        public DateTime ResetAt { get; set; }
        public bool IsDisabled { get; set; }
        public DateTime? LastUsed { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.Column("xmin", TypeName = "xid")]
        public uint Version { get; set; }
    }
}
