/*
 * Registers the WPF client's view models and navigation helpers with a generic host's
 * dependency-injection container, to be resolved once the host is built. AddViewModels queues one
 * ConfigureServices callback. Most types get plain constructor injection. Layout view models are
 * built by hand and given Func factories that resolve their child list view models only when
 * invoked, while the stores they need are resolved as soon as the layout is created. A singleton
 * NavigationBarViewModel is put together by CreateNavigationBarViewModel from one navigation
 * service per destination. TableOrdersListViewModel gets a parameter navigation service from
 * CreateNavigationParameterService. Lifetimes matter here, because a singleton is created once and
 * keeps whatever transient objects it received at that moment.
 */
using TelviDor.API.Interfaces;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using TelviDor.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using TelviDor.WPF.Services.Notification;

namespace TelviDor.WPF.HostBuilders
{

    /// <summary>
    /// A static class holding a fluent extension, so startup code can chain AddViewModels onto the
    /// host builder alongside other registration steps.
    /// </summary>
    public static class AddViewModelsHostBuilderExtensions
    {
        /// <summary>
        /// Nothing is resolved here. The callback only runs when the host is built, and the same
        /// builder is returned for chaining. Resolution in Microsoft.Extensions.DependencyInjection
        /// is lazy, so the order of the Add calls below does not matter for dependencies. When a
        /// service type has several registrations, GetRequiredService uses the last one.
        /// </summary>
        public static IHostBuilder AddViewModels(this IHostBuilder host)
        {
            // This single-argument overload receives only the IServiceCollection. Each Add call
            // returns that collection for chaining, and the discards below simply drop it.
            host.ConfigureServices((services) =>
            {
                // Singleton, so everything that resolves NotificationViewModel from this container
                // shares one instance, and its state lasts as long as the provider does.
                services.AddSingleton<NotificationViewModel>();
                // A singleton whose five constructor arguments are factories rather than
                // instances. Each lambda resolves its list view model only when called, and those
                // list types are registered as transient further down, so every call builds a new
                // one. For example, calling the first factory twice returns two distinct
                // ProductsListViewModel objects. Singletons are resolved from the root provider,
                // so s here is the root, and the lambdas keep a reference to it for as long as the
                // layout lives.
                _ = services.AddSingleton(s => new ItemsLayoutViewModel(() => s.GetRequiredService<ProductsListViewModel>(),
                                                                        () => s.GetRequiredService<CategoriesListViewModel>(),
                                                                        () => s.GetRequiredService<TablesListViewModel>(),
                                                                        () => s.GetRequiredService<HallsListViewModel>(),
                                                                        () => s.GetRequiredService<PrinterPlacesListViewModel>()));


                // Mixes lazy and eager inputs. The two warehouse list view models come from
                // factories that run later, but FoodPointWarehousesNavigationStore is resolved
                // right now, each time this transient layout is built. If the store type is not
                // registered, GetRequiredService throws InvalidOperationException at that point.
                _ = services.AddTransient(s => new FoodPointWarehousesLayoutViewModel(
                                                                () => s.GetRequiredService<FoodPointIngredientWarehousesListViewModel>(),
                                                                () => s.GetRequiredService<FoodPointReadyProductWarehousesListViewModel>(),
                                                                s.GetRequiredService<FoodPointWarehousesNavigationStore>()));

                // Same shape, once for each order screen: a lazy factory for the list view model
                // first, then the screen's store resolved immediately. Arguments bind by position,
                // so each line must follow its layout's constructor order.
                _ = services.AddTransient(s => new MultiOrderLayoutViewModel(() => s.GetRequiredService<MultiOrdersListViewModel>(), s.GetRequiredService<MultiOrderNavigationStore>()));
                _ = services.AddTransient(s => new HallOrderLayoutViewModel(() => s.GetRequiredService<HallOrdersListViewModel>(), s.GetRequiredService<HallOrderNavigationStore>()));
                _ = services.AddTransient(s => new AllOrdersLayoutViewModel(() => s.GetRequiredService<AllOrdersListViewModel>(), s.GetRequiredService<AllOrdersListStore>()));
                _ = services.AddTransient(s => new OrderedProductsLayoutViewModel(() => s.GetRequiredService<OrderedProductsListViewModel>(), s.GetRequiredService<OrderedProductsStore>()));

                // Built by hand because one argument, an INavigationParameterService, comes from
                // CreateNavigationParameterService instead of the container. The other arguments
                // are resolved eagerly each time a TableOrdersListViewModel is created.
                // SignalRService is requested as a concrete class, so it must be registered under
                // that class type; an interface registration alone would make this call throw.
                _ = services.AddTransient(s => new TableOrdersListViewModel(
                                                                            s.GetRequiredService<TableOperationStore>(),
                                                                            s.GetRequiredService<SignalRService>(),
                                                                            s.GetRequiredService<IPrintService>(),
                                                                            s.GetRequiredService<ILogger<TableOrdersListViewModel>>(),
                                                                            s.GetRequiredService<IApplicationSettingService>(),
                                                                            CreateNavigationParameterService<TableOperationViewModel, TableNavigationStore>(s),
                                                                            s.GetRequiredService<IShiftApiService>(),
                                                                            s.GetRequiredService<IAccountStore>(),
                                                                            s.GetRequiredService<ITableApiService>(),
                                                                            s.GetRequiredService<IOrderApiService>(),
                                                                            s.GetRequiredService<IDialogNavigationService>(),
                                                                            s.GetRequiredService<IOrderApiV2Service>(),
                                                                            s.GetRequiredService<INotificationService>(),
                                                                            s.GetRequiredService<IHallApiService>()));

                // Take-away layout. TakeAwayOrdersListViewModel is transient, so each invocation
                // of this factory produces a fresh list view model. TakeAwayNavigationStore is
                // fetched once, when the layout is constructed.
                _ = services.AddTransient(s => new TakeAwayOrderLayoutViewModel(() => s.GetRequiredService<TakeAwayOrdersListViewModel>(),
                                                                                 s.GetRequiredService<TakeAwayNavigationStore>()));


                // Because DeliverNavigationStore is requested at construction, resolving
                // DeliverLayoutViewModel fails immediately if that store is missing. A missing
                // DeliverOrdersListViewModel would only show up later, the first time the layout
                // invokes its factory.
                _ = services.AddTransient(s => new DeliverLayoutViewModel(() => s.GetRequiredService<DeliverOrdersListViewModel>(),
                                                                          s.GetRequiredService<DeliverNavigationStore>()));

                _ = services.AddTransient(s => new OrdersDeliverAttachingLayoutViewModel(() => s.GetRequiredService<OrdersDeliverAttachingListViewModel>(),
                                                                                        s.GetRequiredService<OrdersDeliverAttachingStore>()));

                // Call-center layout, same pattern. Its list view model,
                // CallCenterOrdersListViewModel, is registered transient further down, next to the
                // call-center complete and operation view models.
                _ = services.AddTransient(s => new CallCenterLayoutViewModel(() => s.GetRequiredService<CallCenterOrdersListViewModel>(),
                                                                             s.GetRequiredService<CallCenterNavigationStore>()));

                // Personal-worker layout. The factory target PersonalWorkerOrdersListViewModel is
                // transient, like the other list targets, so the layout never receives an instance
                // that another consumer also holds.
                _ = services.AddTransient(s => new PersonalWorkerOrderLayoutViewModel(() => s.GetRequiredService<PersonalWorkerOrdersListViewModel>(),
                                                                            s.GetRequiredService<PersonalWorkerOrderNavigationStore>()));

                // A transient settings layout that takes a long run of factories, one per page,
                // plus the visibility controller and account store, which are resolved right away.
                // Only the factories that actually get called construct anything, so building the
                // layout does not create every report and warehouse view model up front. The first
                // five factories target the same types as ItemsLayoutViewModel's, but because
                // those types are transient, the two layouts never share an instance. Arguments
                // bind by position, and the compiler rejects a misplaced lambda only when the
                // parameter's Func type cannot accept the resolved type. A new page therefore has
                // to go at its exact constructor position.
                _ = services.AddTransient(s => new ApplicationSettingLayoutViewModel(
                                                                                    () => s.GetRequiredService<ProductsListViewModel>(),
                                                                                    () => s.GetRequiredService<CategoriesListViewModel>(),
                                                                                    () => s.GetRequiredService<TablesListViewModel>(),
                                                                                    () => s.GetRequiredService<HallsListViewModel>(),
                                                                                    () => s.GetRequiredService<PrinterPlacesListViewModel>(),
                                                                                    () => s.GetRequiredService<PrinterViewSettingViewModel>(),
                                                                                    () => s.GetRequiredService<GlobalSettingViewModel>(),
                                                                                    () => s.GetRequiredService<CustomersListViewModel>(),
                                                                                    () => s.GetRequiredService<WorkersListViewModel>(),
                                                                                    () => s.GetRequiredService<CallCenterReportViewModel>(),
                                                                                    () => s.GetRequiredService<DeliversListViewModel>(),
                                                                                    () => s.GetRequiredService<ReportPaymentViewModel>(),
                                                                                    () => s.GetRequiredService<ReportCategoryViewModel>(),
                                                                                    () => s.GetRequiredService<ReportWorkersViewModel>(),
                                                                                    () => s.GetRequiredService<WarehouseStateViewModel>(),
                                                                                    () => s.GetRequiredService<WarehouseIncomeViewModel>(),
                                                                                    () => s.GetRequiredService<WarehouseIncomesListViewModel>(),
                                                                                    () => s.GetRequiredService<RecipesListViewModel>(),
                                                                                    () => s.GetRequiredService<ReportShiftViewModel>(),
                                                                                    () => s.GetRequiredService<ReportIngredientViewModel>(),
                                                                                    () => s.GetRequiredService<TvControlsStyleViewModel>(),
                                                                                    () => s.GetRequiredService<ReadyProductsWarehouseViewModel>(),
                                                                                    () => s.GetRequiredService<CreateMovementReadyProductViewModel>(),
                                                                                    () => s.GetRequiredService<MovementReadyProductsListViewModel>(),
                                                                                    () => s.GetRequiredService<FoodPointIngredientAndSemiProductMovementsListViewModel>(),
                                                                                    () => s.GetRequiredService<IngredientsListViewModel>(),
                                                                                    () => s.GetRequiredService<OrderFilterViewModel>(),
                                                                                    () => s.GetRequiredService<ReportByOrderTypesViewModel>(),
                                                                                    () => s.GetRequiredService<ProductGroupsListViewModel>(),
                                                                                    () => s.GetRequiredService<ReportWorkerShiftViewModel>(),
                                                                                    () => s.GetRequiredService<OrderTypePercentListViewModel>(),
                                                                                    () => s.GetRequiredService<ReportOrderPerDayViewModel>(),
                                                                                    () => s.GetRequiredService<ReportCourierViewModel>(),
                                                                                    () => s.GetRequiredService<ReportDebtViewModel>(),
                                                                                    () => s.GetRequiredService<DebtOperationsListViewModel>(),
                                                                                    () => s.GetRequiredService<ProductPriceSchedulesListViewModel>(),
                                                                                    () => s.GetRequiredService<ReportTableOrderViewModel>(),
                                                                                    () => s.GetRequiredService<CanceledOrdersAndOrderitemsReportViewModel>(),
                                                                                    () => s.GetRequiredService<PaymentTransactionCategoriesListViewModel>(),
                                                                                    () => s.GetRequiredService<PaymentTransactionListViewModel>(),
                                                                                    () => s.GetRequiredService<ReportPaymentTransactionViewModel>(),
                                                                                    () => s.GetRequiredService<InventoriesListViewModel>(),
                                                                                    () => s.GetRequiredService<ProvidersListViewModel>(),
                                                                                    () => s.GetRequiredService<ReportProviderViewModel>(),
                                                                                    () => s.GetRequiredService<SemiProductsCreationListViewModel>(),
                                                                                    () => s.GetRequiredService<ReportOverallViewModel>(),
                                                                                    () => s.GetRequiredService<ReportProductCoefficientViewModel>(),
                                                                                    () => s.GetRequiredService<ReportIngredientsIncomesListViewModel>(),
                                                                                    () => s.GetRequiredService<IngredientsWriteoffListViewModel>(),
                                                                                    () => s.GetRequiredService<UserCardsListViewModel>(),
                                                                                    () => s.GetRequiredService<BarcodeGeneratorViewModel>(),
                                                                                    () => s.GetRequiredService<UnitTypesListViewModel>(),
                                                                                    s.GetRequiredService<IApplicationVisibilityController>(),
                                                                                    s.GetRequiredService<IAccountStore>()));

                // The method group converts to Func<IServiceProvider, NavigationBarViewModel>. As
                // a singleton it runs once, on first resolution. Everything
                // CreateNavigationBarViewModel gathers, including the transient ShiftViewModel and
                // the logout and shift navigation services, is captured at that moment and kept
                // for the provider's lifetime.
                _ = services.AddSingleton(CreateNavigationBarViewModel);

                // Any consumer that asks for the INavigationService interface gets one shared
                // instance aimed at ItemsLayoutViewModel. ModelExtensions.CreateNavigationService
                // creates it on the first request.
                _ = services.AddSingleton<INavigationService>(s => ModelExtensions.CreateNavigationService<ItemsLayoutViewModel>(s));

                // One StatusViewModel is shared by every consumer that resolves it, so its state
                // is common to all of them.
                _ = services.AddSingleton<StatusViewModel>();
                // Transient, but the navigation bar singleton keeps the instance it resolved when
                // it was built. Any later resolution returns a separate object whose state is not
                // shared with the bar's.
                _ = services.AddTransient<ShiftViewModel>();


                // MainViewModel is a singleton, so whatever it resolves in its constructor is
                // fixed the first time it is requested.
                _ = services.AddSingleton<MainViewModel>();
                // TableLayoutViewModel is the target of the navigation bar's first navigation
                // service. Being transient, it gives a new instance on each container resolution.
                _ = services.AddTransient<TableLayoutViewModel>();

                // From here on, types use plain constructor injection. The container picks a
                // public constructor and resolves every parameter, so each parameter type must
                // itself be registered, or resolution throws when the view model is first
                // requested.
                _ = services.AddTransient<KitchenPrinterSettingViewModel>();
                _ = services.AddTransient<CustomersListViewModel>();
                _ = services.AddTransient<WorkersListViewModel>();
                _ = services.AddTransient<LoginViewModel>();
                // Registers Func<LoginViewModel> so a consumer can create login view models on
                // demand. Each invocation goes back to the provider that resolved the delegate,
                // and because LoginViewModel is transient, it returns a new instance every time.
                _ = services.AddTransient<Func<LoginViewModel>>((s) => () => s.GetRequiredService<LoginViewModel>());

                _ = services.AddTransient<CustomersListViewModel>();
                _ = services.AddTransient<WorkersListViewModel>();
                // HallOrdersListViewModel, two lines down, is the target of
                // HallOrderLayoutViewModel's factory. Each invocation of that factory produces one
                // of these.
                _ = services.AddTransient<HallOrderOperationViewModel>();
                _ = services.AddTransient<HallOrdersListViewModel>();
                _ = services.AddTransient<CompleteHallOrderViewModel>();
                // ProductsListViewModel through HallsListViewModel back the first four factories
                // of both ItemsLayoutViewModel and ApplicationSettingLayoutViewModel. Being
                // transient, each factory call gets its own list with its own state.
                _ = services.AddTransient<ProductsListViewModel>();
                _ = services.AddTransient<CategoriesListViewModel>();
                _ = services.AddTransient<TablesListViewModel>();
                _ = services.AddTransient<HallsListViewModel>();
                // TableOperationViewModel is the target type of the parameter navigation service
                // given to TableOrdersListViewModel. The CreateViewModel delegate resolves it
                // afresh on each invocation.
                _ = services.AddTransient<TableOperationViewModel>();
                _ = services.AddTransient<CreateUpdateCategoryViewModel>();
                _ = services.AddTransient<CreateUpdateProductViewModel>();
                _ = services.AddTransient<CreateUpdateTableViewModel>();
                _ = services.AddTransient<CreateUpdateHallViewModel>();
                _ = services.AddTransient<CreateUpdateCustomerViewModel>();
                _ = services.AddTransient<CreateUpdateWorkerViewModel>();

                _ = services.AddTransient<OrderCommentViewModel>();
                _ = services.AddTransient<CalcViewModel>();
                _ = services.AddTransient<OrderDiscountViewModel>();

                // PrinterPlacesListViewModel is the fifth factory target in both the items layout
                // and the settings layout.
                _ = services.AddTransient<PrinterPlacesListViewModel>();
                _ = services.AddTransient<CreateUpdatePrinterPlaceViewModel>();

                _ = services.AddTransient<TableOrderCompleteViewModel>();
                _ = services.AddTransient<TakeAwayOrderOperationViewModel>();
                // TakeAwayOrdersListViewModel is what TakeAwayOrderLayoutViewModel's factory
                // resolves.
                _ = services.AddTransient<TakeAwayOrdersListViewModel>();
                _ = services.AddTransient<CompleteTakeAwayOrderViewModel>();

                _ = services.AddTransient<PrinterViewSettingViewModel>();

                // DeliverOrdersListViewModel is what DeliverLayoutViewModel's factory resolves
                // each time it is called.
                _ = services.AddTransient<DeliverOrdersListViewModel>();
                _ = services.AddTransient<DeliverOrderOperationViewModel>();
                _ = services.AddTransient<DeliverOrderCompleteViewModel>();

                _ = services.AddTransient<GlobalSettingViewModel>();

                _ = services.AddTransient<BackgroundImagesListViewModel>();

                _ = services.AddTransient<CallCenterOrdersListViewModel>();
                _ = services.AddTransient<CallCenterOrderCompleteViewModel>();
                _ = services.AddTransient<CallCenterOrderOperationViewModel>();

                _ = services.AddTransient<UpdateProductForFoodPointViewModel>();
                _ = services.AddTransient<BaseSettingViewModel>();

                _ = services.AddTransient<DeliversListViewModel>();
                _ = services.AddTransient<CreateUpdateDeliverViewModel>();

                _ = services.AddTransient<WaitingViewModel>();

                // WarehouseStateViewModel, WarehouseIncomeViewModel, WarehouseIncomesListViewModel
                // and ReadyProductsWarehouseViewModel are also settings-layout factory targets.
                // Their transient lifetime means every visit through such a factory starts with a
                // fresh instance.
                _ = services.AddTransient<WarehouseStateViewModel>();
                _ = services.AddTransient<WarehouseIncomeViewModel>();
                _ = services.AddTransient<WarehouseIncomesListViewModel>();
                _ = services.AddTransient<UpdateWarehouseIncomeViewModel>();
                _ = services.AddTransient<WarehouseIncomeDetailViewModel>();
                _ = services.AddTransient<ReadyProductsWarehouseViewModel>();
                _ = services.AddTransient<CreateReadyProductForWarehouseViewModel>();
                _ = services.AddTransient<UpdateReadyProductForWarehouseViewModel>();

                // RecipesListViewModel is a settings-layout factory target. The other
                // recipe-related types in this group are not among those factories.
                _ = services.AddTransient<RecipesListViewModel>();
                _ = services.AddTransient<CreateUpdateRecipeViewModel>();
                _ = services.AddTransient<ReportProductCoefficientDetailViewModel>();
                _ = services.AddTransient<AttachProductToRecipeViewModel>();
                _ = services.AddTransient<RecipeDetailViewModel>();

                _ = services.AddTransient<CreateUpdateCategoryForServerViewModel>();
                _ = services.AddTransient<UpdateCategoryForFoodPointViewModel>();
                _ = services.AddTransient<CreateUpdateProductForServerViewModel>();
                _ = services.AddTransient<SwapTableViewModel>();
                _ = services.AddTransient<TvControlsStyleViewModel>();
                _ = services.AddTransient<RegosSettingViewModel>();

                _ = services.AddTransient<CreateMovementReadyProductViewModel>();
                _ = services.AddTransient<UpdateMovementReadyProductViewModel>();
                _ = services.AddTransient<SelectMultipleProductsListViewModel>();
                _ = services.AddTransient<DetailMovementReadyProductViewModel>();
                _ = services.AddTransient<MovementReadyProductsListViewModel>();

                _ = services.AddTransient<FoodPointMovementsListViewModel>();
                _ = services.AddTransient<RecieveFoodPointMovementsViewModel>();
                _ = services.AddTransient<FoodPointMovementsDetailViewModel>();

                // These two list types are the two lazy factory targets of
                // FoodPointWarehousesLayoutViewModel. If either were missing, the error would
                // appear only when the layout invokes that factory, not when the layout is
                // created.
                _ = services.AddTransient<FoodPointIngredientWarehousesListViewModel>();
                _ = services.AddTransient<FoodPointReadyProductWarehousesListViewModel>();
                _ = services.AddTransient<FoodPointReturnReadyProductViewModel>();
                _ = services.AddTransient<CallCenterRecieveMovementViewModel>();
                _ = services.AddTransient<CategoryPrinterViewModel>();

                // MultiOrdersListViewModel is the factory target of MultiOrderLayoutViewModel.
                _ = services.AddTransient<MultiOrdersListViewModel>();
                _ = services.AddTransient<MultiOrderOperationViewModel>();

                _ = services.AddTransient<IngredientsListViewModel>();
                _ = services.AddTransient<CreateUpdateIngredientViewModel>();
                _ = services.AddTransient<CreateUpdateIngredientForServerViewModel>();

                _ = services.AddTransient<OrderFilterViewModel>();
                _ = services.AddTransient<CreateReadyProductFromIngredientsViewModel>();
                // OrderedProductsListViewModel and AllOrdersListViewModel are the list targets of
                // the ordered-products and all-orders layouts respectively.
                _ = services.AddTransient<OrderedProductsListViewModel>();
                _ = services.AddTransient<AllOrdersListViewModel>();

                _ = services.AddTransient<ProductGroupsListViewModel>();
                _ = services.AddTransient<CreateUpdateProductGroupViewModel>();
                _ = services.AddTransient<SelectProductGroupViewModel>();
                _ = services.AddTransient<GenerateComboProductViewModel>();
                _ = services.AddTransient<UpdateOrderTypePercentViewModel>();
                _ = services.AddTransient<OrderTypePercentListViewModel>();
                _ = services.AddTransient<PhoneNumberViewModel>();
                _ = services.AddTransient<CustomerAddressListViewModel>();

                // OrdersDeliverAttachingListViewModel is the list target of
                // OrdersDeliverAttachingLayoutViewModel.
                _ = services.AddTransient<OrdersDeliverAttachingListViewModel>();
                _ = services.AddTransient<AttachOrdersToCourierViewModel>();
                _ = services.AddTransient<OrdersToCourierAttachingHistoryViewModel>();

                _ = services.AddTransient<SyncCallCenterProductsAndCategoriesViewModel>();
                _ = services.AddTransient<CouriersPayOrdersViewModel>();
                _ = services.AddTransient<UpdateDownloadProgressViewModel>();
                _ = services.AddTransient<OrderCompleteSettingViewModel>();
                _ = services.AddTransient<SelectMultipleIngredientsViewModel>();
                _ = services.AddTransient<PersonalWorkerOrderOperationViewModel>();
                _ = services.AddTransient<PersonalWorkerOrdersListViewModel>();
                _ = services.AddTransient<CompletePersonalWorkerOrderViewModel>();
                _ = services.AddTransient<WorkersListSearchingViewModel>();
                // FilterCallCenterOrderViewModel is also one of the navigation bar's destinations,
                // so the bar's navigation service for it targets a transient type.
                _ = services.AddTransient<FilterCallCenterOrderViewModel>();

                _ = services.AddTransient<CreateOrderDebtViewModel>();
                _ = services.AddTransient<DebtOperationsListViewModel>();
                _ = services.AddTransient<CreatePayedDebtViewModel>();
                _ = services.AddTransient<UpdatePayedDebtViewModel>();
                _ = services.AddTransient<DebtDetailViewModel>();

                _ = services.AddTransient<DeliverPriceSuggestionsListViewModel>();
                _ = services.AddTransient<CashbackViewModel>();
                _ = services.AddTransient<ChangeOrderWorkerCreatedOrClosedViewModel>();
                _ = services.AddTransient<RegosDeviceViewModel>();
                _ = services.AddTransient<TelegramSettingViewModel>();

                // ProductPriceSchedulesListViewModel is a settings-layout factory target. The
                // create/update view model next to it is not.
                _ = services.AddTransient<ProductPriceSchedulesListViewModel>();
                _ = services.AddTransient<CreateUpdateProductPriceScheduleViewModel>();
                _ = services.AddTransient<UpdateWorkerPercentSettingViewModel>();

                _ = services.AddTransient<ApplicationSettingViewModel>();


                _ = services.AddTransient<PaymentTransactionCategoriesListViewModel>();
                _ = services.AddTransient<CreateUpdatePaymentTransactionCategoryViewModel>();
                _ = services.AddTransient<PaymentTransactionListViewModel>();
                _ = services.AddTransient<CreateUpdatePaymentTransactionViewModel>();
                _ = services.AddTransient<CreateUpdatePaymentTransactionCategoryItemViewModel>();
                _ = services.AddTransient<CategoryDisplaySettingViewModel>();
                _ = services.AddTransient<AssignLabelToOrderItemsViewModel>();
                _ = services.AddTransient<ConfirmCloseOrderViewModel>();
                _ = services.AddTransient<InventoriesListViewModel>();
                _ = services.AddTransient<CreateUpdateInventaryViewModel>();
                _ = services.AddTransient<InventoryDetailViewModel>();

                // RealTimeOrderChangingViewModel is the last of the navigation bar's
                // navigation-service destinations.
                _ = services.AddTransient<RealTimeOrderChangingViewModel>();
                _ = services.AddTransient<ProvidersListViewModel>();
                _ = services.AddTransient<CreateUpdateProviderViewModel>();
                _ = services.AddTransient<MakeProviderPaymentViewModel>();
                _ = services.AddTransient<ProviderDetailViewModel>();
                _ = services.AddTransient<SelectCourierViewModel>();
                _ = services.AddTransient<SplitTicketViewModel>();
                _ = services.AddTransient<SemiProductsCreationListViewModel>();
                _ = services.AddTransient<SemiProductCreationViewModel>();
                _ = services.AddTransient<FoodPointIngredientAndSemiProductMovementsListViewModel>();
                _ = services.AddTransient<SynchronizationSettingViewModel>();
                _ = services.AddTransient<IngredientsWriteoffListViewModel>();
                _ = services.AddTransient<CreateIngredientWriteoffViewModel>();
                _ = services.AddTransient<UserCardsListViewModel>();
                _ = services.AddTransient<CreateUserCardViewModel>();
                _ = services.AddTransient<UpdateUserCardViewModel>();
                _ = services.AddTransient<BarcodeGeneratorViewModel>();
                _ = services.AddTransient<BarcodePrinterSettingViewModel>();
                _ = services.AddTransient<UnitTypesListViewModel>();
                _ = services.AddTransient<CreateUpdateUnitTypeViewModel>();
                // Most of the report view models in this block are settings-layout factory
                // targets. Detail types such as ReportCategoryDetailViewModel and
                // ReportWorkerDetailViewModel do not appear among those factories.
                _ = services.AddTransient<CallCenterReportViewModel>();
                _ = services.AddTransient<CallCenterOrderDetailViewModel>();
                _ = services.AddTransient<ReportPaymentViewModel>();
                _ = services.AddTransient<ReportCategoryViewModel>();
                _ = services.AddTransient<ReportCategoryDetailViewModel>();
                _ = services.AddTransient<ReportWorkersViewModel>();
                _ = services.AddTransient<ReportPaymentDetailViewModel>();
                _ = services.AddTransient<ReportShiftViewModel>();
                _ = services.AddTransient<ReportIngredientViewModel>();
                _ = services.AddTransient<ReportIngredientDetailViewModel>();
                _ = services.AddTransient<ReportWorkerDetailViewModel>();
                _ = services.AddTransient<ReportByOrderTypesViewModel>();
                _ = services.AddTransient<ReportWorkerShiftViewModel>();
                _ = services.AddTransient<ReportOrderPerDayViewModel>();
                _ = services.AddTransient<ReportCourierViewModel>();
                _ = services.AddTransient<ReportDebtViewModel>();
                _ = services.AddTransient<ReportWorkerDetailGroupedViewModel>();
                _ = services.AddTransient<ReportTableOrderViewModel>();
                _ = services.AddTransient<CanceledOrdersAndOrderitemsReportViewModel>();
                _ = services.AddTransient<ReportPaymentTransactionViewModel>();
                _ = services.AddTransient<ReportProviderViewModel>();
                _ = services.AddTransient<ReportOverallViewModel>();
                _ = services.AddTransient<ReportProductCoefficientViewModel>();
                _ = services.AddTransient<ReportIngredientsIncomesListViewModel>();

                // Both are concrete classes registered as transient. CreateNavigationBarViewModel
                // resolves them by their concrete type, so registering them only under an
                // interface would make building the navigation bar throw.
                _ = services.AddTransient<LogoutNavigationService>();
                _ = services.AddTransient<ShiftNavigationService>();

            });

            // Returning the builder lets calls chain. The callback above has not run yet at this
            // point; it runs during Build.
            return host;
        }

        /// <summary>
        /// Declared as an extension on IServiceProvider but used as a method group by the singleton
        /// registration above, so it runs once per provider. It builds one navigation service per
        /// destination through ModelExtensions.CreateNavigationService, then resolves the logout
        /// and shift services, the shift view model, both navigation stores and the remaining
        /// shared services.
        /// </summary>
        private static NavigationBarViewModel CreateNavigationBarViewModel(this IServiceProvider serviceProvider)
        {
            // The first fifteen arguments are navigation services, each aimed at one destination,
            // and their order must match the constructor's parameter order. The compiler cannot
            // flag two of them swapped when the parameter types are the same.
            // GetRequiredService<IServiceProvider>() returns the provider itself, here the root
            // provider, which is handed to the bar as-is.
            return new NavigationBarViewModel(ModelExtensions.CreateNavigationService<TableLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<TakeAwayOrderLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<ApplicationSettingLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<DeliverLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<CallCenterLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<NotificationViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<FoodPointWarehousesLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<MultiOrderLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<AllOrdersLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<OrderedProductsLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<HallOrderLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<OrdersDeliverAttachingLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<PersonalWorkerOrderLayoutViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<FilterCallCenterOrderViewModel>(serviceProvider),
                                               ModelExtensions.CreateNavigationService<RealTimeOrderChangingViewModel>(serviceProvider),
                                               serviceProvider.GetRequiredService<LogoutNavigationService>(),
                                               serviceProvider.GetRequiredService<ShiftNavigationService>(),
                                               serviceProvider.GetRequiredService<ShiftViewModel>(),
                                               serviceProvider.GetRequiredService<NavigationStore>(),
                                               serviceProvider.GetRequiredService<ModalNavigationStore>(),
                                               serviceProvider.GetRequiredService<IServiceProvider>(),
                                               serviceProvider.GetRequiredService<IApplicationVisibilityController>(),
                                               serviceProvider.GetRequiredService<IAccountStore>(),
                                               serviceProvider.GetRequiredService<IApplicationSettingService>(),
                                               serviceProvider.GetRequiredService<ILogger<NavigationBarViewModel>>());
        }

        /// <summary>
        /// A generic helper that pairs a target view model type with TableNavigationStore. The
        /// ViewModelBase constraint limits TViewModel to view model types.
        /// TableOrdersListViewModel's registration calls it with TableOperationViewModel.
        /// </summary>
        private static INavigationParameterService CreateNavigationParameterService<TViewModel, INavigationStore>
                                     (IServiceProvider serviceProvider)
                                     where TViewModel : ViewModelBase

        {
            // Creates a new ParameterNavigationService on every call, so each
            // TableOrdersListViewModel gets its own. The store is resolved immediately, but the
            // CreateViewModel delegate defers the view model, resolving TViewModel each time it is
            // invoked. For example, with the transient TableOperationViewModel, two invocations
            // give two distinct instances.
            return new ParameterNavigationService<TViewModel>(serviceProvider.GetRequiredService<TableNavigationStore>(),
                                                              new ViewModels.Common.CreateViewModel<TViewModel>(() => serviceProvider.GetRequiredService<TViewModel>())
                                                             );
        }
    }
}
