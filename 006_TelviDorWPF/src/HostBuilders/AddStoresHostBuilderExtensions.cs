/*
 * Registers the application's store classes with the host's dependency injection container as
 * singletons, so each resolved store is one shared instance for the container's lifetime.
 * AddStores queues the registrations on the builder and returns that same builder so it can be
 * chained with other setup calls.
 */
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WPF.HostBuilders
{
    public static class AddStoresHostBuilderExtensions
    {
        #region methods

        public static IHostBuilder AddStores(this IHostBuilder host)
        {
            // The lambda is not run here; the host runs it when it is built, so these stores exist
            // only after building.
            host.ConfigureServices(services =>
            {
                // A singleton is created on first resolution, and every later consumer gets that
                // same instance and shares its state.
                services.AddSingleton<NavigationStore>();
                services.AddSingleton<CalcNavigationStore>();
                // Only the interface is registered, so consumers must request IAccountStore;
                // asking for AccountStore directly fails to resolve.
                services.AddSingleton<IAccountStore, AccountStore>();
                services.AddSingleton<TableNavigationStore>();
                services.AddSingleton<CallCenterNavigationStore>();
                services.AddSingleton<TakeAwayNavigationStore>();
                services.AddSingleton<DeliverNavigationStore>();
                services.AddSingleton<HeigthWidthStore>();
                services.AddSingleton<FoodPointStateStore>();
                services.AddSingleton<OrderedProductsStore>();
                services.AddSingleton<AllOrdersListStore>();
                services.AddSingleton<HallOrderNavigationStore>();
                services.AddSingleton<FoodPointWarehousesNavigationStore>();
                services.AddSingleton<OrdersDeliverAttachingStore>();
                services.AddSingleton<TableOperationStore>();
                services.AddSingleton<TableOrdersListViewModelStore>();
                services.AddSingleton<PrinterSettingStore>();
                services.AddSingleton<PersonalWorkerOrderNavigationStore>();
                services.AddSingleton<ExternalWorkerStrore>();
                services.AddSingleton<ProductComboStore>();
                services.AddSingleton<KeyDownUpStore>();
                services.AddSingleton<MultiOrderNavigationStore>();
                services.AddSingleton<CartNavigationStore>();
                services.AddSingleton<ModalNavigationStore>();
                services.AddSingleton<VATStore>();
                services.AddSingleton<WorkerOrderProgressStore>();
                services.AddSingleton<GlobalApplicationSettingStore>();
                services.AddSingleton<ProductCategoryStore>();
                services.AddSingleton<CourierStore>();
                services.AddSingleton<SplitTicketStore>();
                // Each type appears once here; registering a service type twice makes the later
                // registration win when a single instance is resolved.
                services.AddSingleton<LicenseStore>();
            });

            return host;
        }

        #endregion methods
    }
}
