/*
 * Carries an aggregator's delivery status change for an online order, and derives the aggregator
 * enum from its string name.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class AggregatorDeliveryStatusChangedDto
    {
        public string Aggregator { get; set; }

        /// <summary>
        /// The match is exact and case-sensitive: "Noor" gives Noor, but "noor", null or any
        /// unknown name gives None.
        /// </summary>
        public DeliveryAggregatorType AggregatorType
        {
            get
            {
                if (Aggregator == "Yumio")
                    return DeliveryAggregatorType.Yumio;
                if (Aggregator == "Noor")
                    return DeliveryAggregatorType.Noor;
                return DeliveryAggregatorType.None;
            }
        }

        public int OnlineOrderId { get; set; }
        public int Stage { get; set; }
        public string DisplayId { get; set; }
    }
}
