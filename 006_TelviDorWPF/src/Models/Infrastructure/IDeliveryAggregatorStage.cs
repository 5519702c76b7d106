/*
 * Pairs a delivery aggregator type with a settable integer stage number.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.WPF.Models.Infrastructure
{
    public interface IDeliveryAggregatorStage
    {
        DeliveryAggregatorType Type { get; }
        int Stage { get; set; }
    }
}
