/*
 * Registers the app's background work as hosted services, all unconditionally except
 * CallCenterOrderHostedService, which is added only on a call-center install. Callers get the same
 * collection back, so this can be chained with the other registration extensions.
 */
using TelviDor.Shared.Services;
using TelviDor.WebApi.HostedServices;
using Microsoft.Extensions.DependencyInjection;


namespace TelviDor.WebApi.HostBuilders
{
    public static class AddHostedServiceHostBuilderExtensions
    {
        public static IServiceCollection AddHostedServices(this IServiceCollection services)
        {
            // The generic host starts hosted services in registration order, so moving these lines
            // changes which StartAsync runs first.
            services.AddHostedService<MigrationHostedService>();
            services.AddHostedService<TerminalStatusHostedService>();
            services.AddHostedService<ServerActivationTimeHostedService>();
            services.AddHostedService<MemoryCacheHostedService>();
            services.AddHostedService<BackupHostedService>();
            services.AddHostedService<SynchronizationOnlineTypeHostedService>();
            services.AddHostedService<SynchronizationHostedService>();
            services.AddHostedService<AutoLicenceCheckHostedService>();
            services.AddHostedService<OrderNumberHostedService>();
            services.AddHostedService<ServiceQuartzHostedService>();
            services.AddHostedService<PreOrderQuartzHostedService>();
            services.AddHostedService<ExternalOrderAcceptedHostedService>();
            services.AddHostedService<KitchenItemHolderHostedService>();
            services.AddHostedService<StopListSyncBackgroundService>();
            services.AddHostedService<RecipeSnapshotHostedService>();
            services.AddHostedService<MxikCacheHostedService>();
            services.AddHostedService<KDSOutboxCleanupHostedService>();
            services.AddHostedService<DeliveryOutboxPublisher>();
            services.AddHostedService<KioskPaymentReconcileBackgroundService>();
            // A RegEditValueProvider is created directly because the container is not built yet,
            // and IsCallCenter is read once here, so a changed value needs a restart.
            if (new RegEditValueProvider().IsCallCenter)
            {
                services.AddHostedService<CallCenterOrderHostedService>();
            }
            return services;
        }
    }
}
