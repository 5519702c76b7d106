/*
 * Entity storing earn and redeem cashback rules. These are percentages, minimum order amounts, and
 * daily caps by amount or by check count, each beside an Unlim flag. Money and percent fields all
 * use decimal(16, 5) columns.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities.Loyalty
{
    /// <summary>
    /// Cashback rules pulled from the loyalty service. A null daily limit means no limit.
    /// </summary>
    public class LoyaltyCashbackSetting : BaseEntity
    {
        public bool IsEnabled { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal EarnPercent { get; set; }
        public bool EarnUnlim { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal? EarnDailyMaxAmount { get; set; }
        /// <summary>
        /// The daily check caps are nullable ints, parallel to the nullable amount caps.
        /// </summary>
        public int? EarnDailyMaxChecks { get; set; }
        public bool RedeemUnlim { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal? RedeemDailyMaxAmount { get; set; }
        public int? RedeemDailyMaxChecks { get; set; }
        /// <summary>
        /// Per-order redeem cap, separate from the daily caps and not nullable.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")] public decimal MaxRedeemPercentPerOrder { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal MinOrderAmountForEarn { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal MinOrderAmountForRedeem { get; set; }
        /// <summary>
        /// Time of the last pull from the loyalty service.
        /// </summary>
        public DateTime LastSyncedAt { get; set; }
    }
}
