/*
 * Contract that returns the delivery aggregator provider for a type and reports whether that
 * provider is available.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.WebApi.Services.DeliveryAggregator
{
    public interface IDeliveryAggregatorFactory
    {
        IDeliveryAggregatorProvider GetProvider(DeliveryAggregatorType type);
        bool IsProviderAvailable(DeliveryAggregatorType type);
    }
}
