/*
 * Registers the app's in-memory stores as singletons and returns the same collection for chaining.
 */
using TelviDor.WebApi.Stores;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WebApi.HostBuilders
{
    public static class AddStoresHostBuilderExtensions
    {
        public static IServiceCollection AddStores(this IServiceCollection services)
        {
            // As singletons, each store is one instance shared by every consumer, so its state
            // lasts between requests until shutdown.
            services.AddSingleton<ReservationStore>();
            services.AddSingleton<DeviceStore>();
            services.AddSingleton<FoodPointsStore>();
            services.AddSingleton<ExternalWaitingOrderStore>();
            services.AddSingleton<DeliveryAggregatorEventStore>();
            return services;
        }
    }
}
