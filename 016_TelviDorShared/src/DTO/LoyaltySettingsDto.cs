/*
 * Bundles cashback loyalty settings with the lists that limit where they apply: allowed order
 * types and payment methods, and excluded categories and products. Every list property starts
 * empty rather than null, so readers can enumerate it without a null check.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class LoyaltySettingsDto
    {
        public LoyaltyCashbackSettingDesktopDto Setting { get; set; }
        /// <summary>
        /// Order types are carried as the domain OrderType values, while payment methods,
        /// categories and products are carried as IdAndTitle pairs.
        /// </summary>
        public List<Domain.Entities.OrderType> AllowedOrderTypes { get; set; } = new List<Domain.Entities.OrderType>();
        public List<IdAndTitle> AllowedPaymentMethodGuidIds { get; set; } = new List<IdAndTitle>();
        public List<IdAndTitle> ExcludedCategories { get; set; } = new List<IdAndTitle>();
        public List<IdAndTitle> ExcludedProducts { get; set; } = new List<IdAndTitle>();
    }

    public class LoyaltyCashbackSettingDesktopDto
    {
        public bool IsEnabled { get; set; }
        public decimal EarnPercent { get; set; }
        public bool EarnUnlim { get; set; }
        public decimal? EarnDailyMaxAmount { get; set; }
        public int? EarnDailyMaxChecks { get; set; }
        public bool RedeemUnlim { get; set; }
        public decimal? RedeemDailyMaxAmount { get; set; }
        public int? RedeemDailyMaxChecks { get; set; }
        public decimal MaxRedeemPercentPerOrder { get; set; }
        public decimal MinOrderAmountForEarn { get; set; }
        public decimal MinOrderAmountForRedeem { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime LastSyncedAt { get; set; }
    }
}
