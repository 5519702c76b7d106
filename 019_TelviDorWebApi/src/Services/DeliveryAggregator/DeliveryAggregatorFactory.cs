/*
 * Selects the delivery aggregator provider for a given aggregator type from the dependency
 * injection container. The constructor records each resolved provider's runtime type by its Type,
 * and a later provider with the same Type overwrites an earlier one. GetProvider and
 * IsProviderAvailable resolve all providers again on every call and match on Type.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.WebApi.Services.DeliveryAggregator;

public sealed class DeliveryAggregatorFactory : IDeliveryAggregatorFactory
{
    private readonly IServiceProvider _serviceProvider;
    private readonly Dictionary<DeliveryAggregatorType, Type> _providerTypes;

    public DeliveryAggregatorFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider  = serviceProvider;
        _providerTypes    = new Dictionary<DeliveryAggregatorType, Type>();

        // Resolving IEnumerable gives one instance per registration, so both registered providers
        // are built here.
        var allProviders = _serviceProvider.GetServices<IDeliveryAggregatorProvider>();
        
        foreach (var provider in allProviders)
        {
            _providerTypes[provider.Type] = provider.GetType();
        }
    }

    public IDeliveryAggregatorProvider GetProvider(DeliveryAggregatorType type)
    {
        // None is rejected before the lookup, so it fails with ArgumentException rather than the
        // NotSupportedException for unregistered types.
        if (type == DeliveryAggregatorType.None)
        {
            throw new ArgumentException("DeliveryAggregatorType.None is not a valid provider type");
        }

        var allProviders = _serviceProvider.GetServices<IDeliveryAggregatorProvider>();
        // FirstOrDefault returns the earliest registration whose Type matches.
        var provider     = allProviders.FirstOrDefault(p => p.Type == type);

        if (provider == null)
        {
            throw new NotSupportedException($"Delivery aggregator provider '{type}' is not registered");
        }

        return provider;
    }

    public bool IsProviderAvailable(DeliveryAggregatorType type)
    {
        // IsProviderAvailable returns false for None instead of throwing as GetProvider does.
        if (type == DeliveryAggregatorType.None)
        {
            return false;
        }

        var allProviders = _serviceProvider.GetServices<IDeliveryAggregatorProvider>();
        return allProviders.Any(p => p.Type == type);
    }
}
