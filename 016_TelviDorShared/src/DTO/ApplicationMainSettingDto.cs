/*
 * Bundles application-wide settings in one object. It holds the sync and application type, the
 * subscription plan, several flags, the full ApplicationSetting entity, the delivery aggregator
 * and Tilla configuration, an organisation code, a feature list and a list of MXIK prefixes.
 * DeliveryAggregatorSettingDto derives one value from its own list.
 */
using System.Collections.Generic;
using System.Linq;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Licensing;

namespace TelviDor.Shared.DTO
{
    public class ApplicationMainSettingDto
    {
        public SynchronizationType SynchronizationType { get; set; }

        public ApplicationType ApplicationType { get; set; }

        public SubscriptionPlan SubscriptionPlan { get; set; }

        public bool ShouldAttachPrinterFromWebEvnovik { get; set; }

        public bool IsAccountEnable { get; set; }
        public bool CanUseSmsCheckbox { get; set; }

        public ApplicationSetting ApplicationSetting { get; set; }

        public DeliveryAggregatorSettingDto DeliveryAggregatorSetting { get; set; }

        public TillaConfig TillaConfig { get; set; }

        public string OrgCode { get; set; }

        public IEnumerable<Feature> Features { get; set; }

        public bool EvnovikLoyaltyEnabled { get; set; }

        public IEnumerable<string> ScanNotRequiredMxikPrefixes { get; set; }
    }

    /// <summary>
    /// Lists the delivery aggregator types and derives whether a real one is among them.
    /// </summary>
    public class DeliveryAggregatorSettingDto
    {
        public IEnumerable<DeliveryAggregatorType> Aggregators { get; set; }
        /// <summary>
        /// True only when Aggregators is non-null and holds an entry other than None; == true turns
        /// the null from ?. into false. Example: null gives false, [None] gives false, [None, X]
        /// gives true.
        /// </summary>
        public bool AnyAggregator => Aggregators?.Any(t => t != DeliveryAggregatorType.None) == true;
    }

    public class TillaConfig
    {
        public bool IsEnabled { get; set; }
    }
}
