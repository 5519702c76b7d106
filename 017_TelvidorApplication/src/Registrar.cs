/*
 * Registers the application layer's service implementations with the Microsoft dependency
 * injection container through one extension method that a host calls on its IServiceCollection
 * during startup. Each registration maps a contract interface to the class the container builds
 * when that interface is requested, so consumers depend only on the interface. Nearly all entries
 * are scoped: one instance is shared by everything resolved within a single scope and discarded
 * when that scope ends. The last two entries are singletons that live for the whole application.
 * The method returns the same collection so further registration calls can be chained.
 */
using Telvidor.Application.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Inventory;
using Telvidor.Application.Contract.Services.Loyalty;
using Telvidor.Application.Contract.Services.Price;
using Telvidor.Application.Services;
using Telvidor.Application.Services.Inventory;
using Telvidor.Application.Services.Loyalty;
using Telvidor.Application.Services.Price;
using TelviDor.Shared.Licensing;
using Microsoft.Extensions.DependencyInjection;

namespace Telvidor.Application
{
    public static class Registrar
    {
        /// <summary>
        /// Must run before the service provider is built, because registrations added afterwards
        /// are not seen by that provider. Calling it twice appends a second descriptor for each
        /// interface. A request for a single instance then gets the last one, while a request for
        /// an IEnumerable of that interface yields both.
        /// </summary>
        public static IServiceCollection AddApplicationLayer(this IServiceCollection services)
        {
            #region Interal Services
            // Internal entries register implementations the same way as the external ones. The
            // region split only groups them and has no effect on resolution or lifetime.
            services.AddScoped<ISynchronizationIncomeHandler, SynchronizationIncomeHandler>();
            services.AddScoped<IIngredientPriceCalculator, IngredientPriceCalculator>();
            services.AddScoped<IProductPriceCalculator, ProductPriceCalculator>();
            services.AddScoped<IInventoryRecalculation, InventoryRecalculation>();
            services.AddScoped<ISynchronizationInventoryHandler, SynchronizationInventoryHandler>();
            services.AddScoped<ISynchronizationIngredientWriteoffHandler, SynchronizationIngredientWriteoffHandler>();
            services.AddScoped<IFireAndForgetService, FireAndForgetService>();

            #endregion

            #region External services
            // Entry order does not matter for construction: the container resolves constructor
            // dependencies at request time, so a service may depend on one registered later in
            // this list.
            services.AddScoped<IIncomeService, IncomeService>();
            services.AddScoped<ISynchronizationMovementService, SynchronizationMovementService>();
            services.AddScoped<IRecipeService, RecipeService>();
            services.AddScoped<IWebsocketCRUDService, WebsocketCRUDService>();
            services.AddScoped<IQuavonoOrderService, QuavonoOrderService>();
            services.AddScoped<ILoyaltyProvider, TillaLoyaltyProvider>();
            services.AddScoped<ILoyaltyManager, LoyaltyManager>();
            services.AddScoped<ITerminalService, TerminalService>();
            services.AddScoped<IAccountService, AccountService>();
            services.AddScoped<IShiftService, ShiftService>();
            services.AddScoped<IShiftQueryService, ShiftQueryService>();
            services.AddScoped<ITransactionService, TransactionService>();
            services.AddScoped<IPaymentTransactionService, PaymentTransactionService>();
            services.AddScoped<ISynchronizationTransactionHandler, SynchronizationTransactionHandler>();
            services.AddScoped<ISemiProductCreationService, SemiProductCreationService>();
            services.AddScoped<ISynchronizationSemiProductHandler, SynchronizationSemiProductHandler>();
            services.AddScoped<IPreOrderService, PreOrderService>();
            services.AddScoped<ICustomerHandleService, CustomerHandleService>();
            services.AddScoped<IYandexOrderService, YandexOrderService>();
            services.AddScoped<IProductService, ProductService>();
            services.AddScoped<IKioskOrderService, KioskOrderService>();
            // Interface and class names need not match. A consumer asking for IOrderValidator
            // receives an OrderValidateService instance, and replacing the second type argument
            // switches every consumer at once.
            services.AddScoped<IOrderValidator, OrderValidateService>();
            services.AddScoped<IOrderCreateService, OrderService>();
            services.AddScoped<IOrderUpdateService, OrderUpdateService>();
            services.AddScoped<IPaymentMethodService, PaymentMethodService>();
            services.AddScoped<IReportService, ReportService>();
            services.AddScoped<IOrderOperationService, OrderOperationService>();
            services.AddScoped<IOrderCompleteService, OrderCompleteService>();
            services.AddScoped<ICustomerScreenService, CustomerScreenService>();
            services.AddScoped<IServiceService, ServiceService>();
            services.AddScoped<ITariffService, TariffService>();
            services.AddScoped<IMarketPlacePositionService, MarketPlacePositionService>();
            services.AddScoped<IOrderServiceService, OrderServiceService>();
            services.AddScoped<IOrderOutcomeSelfPriceCalculator, OrderOutcomeSelfPriceCalculator>();
            services.AddScoped<IIngredientConsumptionService, IngredientConsumptionService>();
            services.AddScoped<IMovementService, MovementService>();
            services.AddScoped<IOrderGetService, OrderGetService>();
            services.AddScoped<ITableOrderService, TableOrderService>();
            services.AddScoped<IOrderOutcomeService, OrderOutcomeService>();
            services.AddScoped<IOrderCancelService, OrderCancelService>();
            services.AddScoped<IStopListService, StopListService>();
            services.AddScoped<IStopListSettingService, StopListSettingService>();
            // Consumers that read time through this interface get whatever class this entry names,
            // so a different implementation can be registered here, for example in tests, without
            // touching those consumers.
            services.AddScoped<IDateTimeService, DefaultDateTimeProvider>();
            services.AddScoped<IProductGroupService, ProductGroupService>();
            services.AddScoped<IStopListDocumentService, StopListDocumentService>();
            services.AddScoped<IWarehouseStockService, WarehouseStockService>();
            services.AddScoped<IStopListOutboxService, StopListOutboxService>();
            services.AddScoped<IKDSOutboxService, KDSOutboxService>();
            services.AddScoped<IAppDeviceService, AppDeviceService>();
            services.AddScoped<IFeatureService, DbFeatureService>();
            services.AddScoped<IResetService, ResetService>();
            services.AddScoped<IHallLayoutService, HallLayoutService>();
            services.AddScoped<ISmsService, SmsService>();
            services.AddScoped<ISettingsService, SettingsService>();
            services.AddScoped<ITasnifSettingService, TasnifSettingService>();
            services.AddScoped<IAccountBalanceService, AccountBalanceService>();
            services.AddScoped<IPaymentTransactionMigrationService, PaymentTransactionMigrationService>();
            services.AddScoped<ICancelReasonService, CancelReasonService>();
            services.AddScoped<IWorkerService, WorkerService>();
            services.AddScoped<IIntegratorOrderHandler, IntegratorOrderHandler>();
            services.AddScoped<IOrderItemMapper, OrderItemMapper>();
            // A singleton is created once and shared across all scopes and threads, so any state
            // it keeps persists between requests. It must not take scoped services in its
            // constructor, since it would hold them past their scope. With scope validation
            // enabled, the provider refuses that.
            services.AddSingleton<IOrderNumberProvider, OrderNumberProviderService>();
            // Registered by its concrete type with no interface, so consumers must request this
            // class itself. As a singleton, every scope sees the same instance.
            services.AddSingleton<RemovedOrderItemKDSReferenceStore>();

            #endregion

            // Returning the collection lets another registration call follow directly on the
            // result.
            return services;
        }
    }
}
