/*
 * Registers the aggregator factory and both aggregator providers as scoped services.
 */
using TelviDor.WebApi.Services.DeliveryAggregator.Yumio;
using TelviDor.WebApi.Services.Noor;

namespace TelviDor.WebApi.Services.DeliveryAggregator;

public static class DeliveryAggregatorServiceExtensions
{
    /// <summary>
    /// Registration order inside this method does not matter, because the adapter's
    /// INoorDeliveryAggregator dependency is resolved only when the adapter is built.
    /// </summary>
    public static IServiceCollection AddDeliveryAggregators(this IServiceCollection services)
    {
        services.AddScoped<IDeliveryAggregatorFactory, DeliveryAggregatorFactory>();

        // Noor provider via adapter
        services.AddScoped<IDeliveryAggregatorProvider, NoorDeliveryAggregatorAdapter>();

        // Yumio provider
        services.AddScoped<IDeliveryAggregatorProvider, YumioDeliveryAggregator>();

        // Direct registration of the Noor aggregator
        services.AddScoped<INoorDeliveryAggregator, NoorDeliveryAggregator>();

        // Returns the same collection so further registrations can be chained.
        return services;
    }
}
