/*
 * Configures an Entity Framework Core context that exposes a DbSet for each persisted entity and
 * shapes the database model in OnModelCreating. That method adds unique and filtered indexes,
 * required columns, owned types, explicit relationships, value conversions, PostgreSQL column
 * types and row-version concurrency tokens. It also calls ConfigureSoftDelete partway through.
 * ConfigureSoftDelete finds every concrete class that implements ISoftDelete and gives each one a
 * global query filter, built by GenerateQueryFilterLambdaExpression, so normal queries skip rows
 * whose IsDeleted is true. The model is built once per context type and cached, so changes here
 * take effect only through a new migration.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Converters;
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;

namespace TelviDor.Infrastructure.Context
{
    public class DbContextBase : DbContext
    {
        /// <summary>
        /// Takes the non-generic DbContextOptions, so options built for any context type can be
        /// passed through to DbContext unchanged.
        /// </summary>
        public DbContextBase(DbContextOptions options):base(options)
        {
        }

        /// <summary>
        /// Each DbSet property adds its entity to the model, and by EF Core convention the property
        /// name becomes the default table name. So ApplicationSetting maps to a singular table
        /// while Accounts maps to a plural one, and renaming a property here renames the table in
        /// the next migration.
        /// </summary>
        public DbSet<Account> Accounts { get; set; }
        public DbSet<CancelReason> CancelReasons { get; set; }
        public DbSet<AppDevice> AppDevices { get; set; }
        public DbSet<StopListOutbox> StopListOutboxes { get; set; }
        public DbSet<AccountTransaction> AccountTransactions { get; set; }
        public DbSet<AccountTransactionHistory> AccountTransactionHistories { get; set; }
        public DbSet<VCRSetting> VCRSettings { get; set; }
        public DbSet<OrderVCRRefund> OrderVCRRefunds { get; set; }
        public DbSet<OrderVCRSale> OrderVCRSales { get; set; }
        public DbSet<ApplicationSetting> ApplicationSetting { get; set; }
        public DbSet<KitchenAndDistributionUISetting> KitchenAndDistributionUISetting { get; set; }
        public DbSet<Order> Orders { get; set; }
        public DbSet<OrderItem> OrderItems { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<ProductPrinterPlace> ProductPrinterPlaces { get; set; }
        public DbSet<Ingredient> Ingredients { get; set; }
        public DbSet<ProductPhoto> ProductPhotos { get; set; }
        public DbSet<ProductCategory> ProductCategories { get; set; }
        public DbSet<TableModel> Tables { get; set; }
        public DbSet<Hall> Halls { get; set; }
        public DbSet<Customer> Customers { get; set; }
        public DbSet<Worker> Workers { get; set; }
        public DbSet<WorkerPermission> WorkerPermissions { get; set; }
        public DbSet<PrinterPlace> PrinterPlaces { get; set; }
        public DbSet<RemovedOrderItem> RemovedOrderItems { get; set; }
        public DbSet<Shift> Shifts { get; set; }
        public DbSet<CustomerAddress> CustomerAddresses { get; set; }
        public DbSet<PrinterSetting> PrinterSettings { get; set; }
        public DbSet<OrderNumberProvider> OrderNumberProviders { get; set; }
        public DbSet<Deliver> Delivers { get; set; }
        public DbSet<Warehouse> Warehouses { get; set; }
        public DbSet<Recipe> Recipes { get; set; }
        public DbSet<RecipeItem> RecipeItems { get; set; }
        public DbSet<Income> Incomes { get; set; }
        public DbSet<IncomeItem> IncomeItems { get; set; }
        public DbSet<OrderOutCome> OrderOutComes { get; set; }
        public DbSet<OrderOutComeItem> OrderOutComeItems { get; set; }
        public DbSet<TvControlsStyle> TvControlsStyle { get; set; }
        public DbSet<ProductGroup> ProductGroups { get; set; }
        public DbSet<ProductGroupItem> ProductGroupItems { get; set; }
        public DbSet<ProductCategoryGroupItem> ProductCategoryGroupItems { get; set; }
        public DbSet<WorkerShift> WorkerShifts { get; set; }
        public DbSet<OrderComment> OrderComments { get; set; }
        public DbSet<OrderTypePercent> OrderTypePercents { get; set; }
        public DbSet<WorkerPersonalOrder> WorkerPersonalOrders { get; set; }
        public DbSet<PreOrder> PreOrders { get; set; }
        public DbSet<PreOrderSetting> PreOrderSetting { get; set; }
        public DbSet<PreOrderItem> PreOrderItems { get; set; }
        public DbSet<PrePayment> PrePayments { get; set; }
        public DbSet<WorkerPersonalOrderItem> WorkerPersonalOrderItems { get; set; }
        public DbSet<OrderDebt> OrderDebts { get; set; }
        public DbSet<PayedOrderDebt> PayedOrderDebts { get; set; }
        public DbSet<ProductComboItem> ProductComboItems { get; set; }
        public DbSet<OrderPayment> OrderPayments { get; set; }
        public DbSet<VCRDevice> VCRDevices { get; set; }
        public DbSet<RegosDevice> RegosDevices { get; set; }
        public DbSet<TelegramSetting> TelegramSettings { get; set; }
        public DbSet<ProductPriceSchedule> ProductPriceSchedules { get; set; }
        public DbSet<WorkerPercentSetting> WorkerPercentSettings { get; set; }
        public DbSet<WorkerPercentSettingItem> WorkerPercentSettingItems { get; set; }
        public DbSet<RecipeSnapshoot> RecipeSnapshoots { get; set; }
        public DbSet<RecipeItemSnapshoot> RecipeItemSnapshoots { get; set; }
        public DbSet<PrinterKitchenSetting> PrinterKitchenSetting { get; set; }
        public DbSet<IngredientSelfPrice> IngredientSelfPrices { get; set; }
        public DbSet<IngredientWarehouse> IngredientWarehouses { get; set; }
        public DbSet<PaymentTransactionCategory> PaymentTransactionCategories { get; set; }
        public DbSet<PaymentTransactionCategoryItem> PaymentTransactionCategoryItems { get; set; }
        public DbSet<PaymentTransaction> PaymentTransactions { get; set; }
        public DbSet<PaymentMethod> PaymentMethods { get; set; }
        public DbSet<InventoryWriteoff> InventoryWriteoffs { get; set; }
        public DbSet<InventoryWriteoffItem> InventoryWriteoffItems { get; set; }
        public DbSet<InventoryWriteoffHistory> InventoryWriteoffHistories { get; set; }
        public DbSet<InventoryWriteoffItemHistory> InventoryWriteoffItemHistories { get; set; }
        public DbSet<Provider> Providers { get; set; }
        public DbSet<ProviderPaymentTransaction> ProviderPaymentTransactions { get; set; }
        public DbSet<SemiProductCreationContainer> SemiProductCreationContainers { get; set; }
        public DbSet<SemiProductCreation> SemiProductCreations { get; set; }
        public DbSet<SemiProductCreationItem> SemiProductCreationItems { get; set; }
        public DbSet<SynchronizationSetting> SynchronizationSetting { get; set; }
        public DbSet<IngredientWriteoff> IngredientWriteoffs { get; set; }
        public DbSet<RemovedEntity> RemovedEntities { get; set; }
        public DbSet<UnitType> UnitTypes { get; set; }
        public DbSet<Movement> Movements { get; set; }
        public DbSet<MovementItem> MovementItems { get; set; }
        public DbSet<DeliveryPrice> DeliveryPrices { get; set; }
        public DbSet<IngredientCategory> IngredientCategories { get; set; }
        public DbSet<IngredientCategoryIngredient> IngredientCategoryIngredinets { get; set; }
        public DbSet<QuavonoOrder> QuavonoOrders { get; set; }
        public DbSet<KioskOrder> KioskOrders { get; set; }
        /// <summary>
        /// Loyalty entities are referenced by their full namespace because that namespace has no
        /// using directive in this file.
        /// </summary>
        public DbSet<TelviDor.Domain.Entities.Loyalty.LoyaltyRedemption> LoyaltyRedemptions { get; set; }
        public DbSet<TelviDor.Domain.Entities.Loyalty.TillaSetting> TillaSettings { get; set; }
        public DbSet<Terminal> Terminals { get; set; }
        public DbSet<KDSOutboxMessage> KDSOutboxMessages { get; set; }
        public DbSet<KioskProductPackageSetting> KioskProductPackageSetting { get; set; }
        public DbSet<KioskSuggestionProduct> KioskSuggestionProducts { get; set; }
        public DbSet<KioskUISetting> KioskUISetting { get; set; }
        public DbSet<KioskMedia> KioskMedia { get; set; }
        public DbSet<IngredientPacking> IngredientPackings { get; set; }
        public DbSet<CustomerScreenSetting> CustomerScreenSettings { get; set; }
        public DbSet<CustomerScreenMedia> CustomerScreenMedias { get; set; }
        public DbSet<SuggestionComment> SuggestionComments { get; set; }
        /// <summary>
        /// The full name TelviDor.Domain.Entities.Service is written out, likely to keep the bare
        /// name Service from resolving to some other type.
        /// </summary>
        public DbSet<TelviDor.Domain.Entities.Service> Services { get; set; }
        public DbSet<Tariff> Tariffs { get; set; }
        public DbSet<TariffModification> TariffModifications { get; set; }
        public DbSet<RateSchedule> RateSchedules { get; set; }
        public DbSet<RateScheduleInterval> RateScheduleIntervals { get; set; }
        public DbSet<OrderServiceItem> OrderServiceItems { get; set; }
        public DbSet<OrderServiceItemInterval> OrderServiceItemIntervals { get; set; }
        public DbSet<MarketPlaceGroup> MarketPlaceGroups { get; set; }
        public DbSet<MarketPlaceCategory> MarketPlaceCategories { get; set; }
        public DbSet<MarketPlaceProduct> MarketPlaceProducts { get; set; }
        public DbSet<MarketPlaceModifierGroup> MarketPlaceModifierGroups { get; set; }
        public DbSet<MarketPlaceModifier> MarketPlaceModifiers { get; set; }
        public DbSet<FavoriteProduct> FavoriteProducts { get; set; }
        public DbSet<WebEvnovikSetting> WebEvnovikSetting { get; set; }
        public DbSet<WebEvnovikSettingsKV> WebEvnovikSettingsKV { get; set; }
        public DbSet<DidoxDocument> DidoxDocument { get; set; }
        public DbSet<Mark> Mark { get; set; }
        public DbSet<StopListDocument> StopListDocuments { get; set; }
        public DbSet<StopListDocumentItem> StopListDocumentItems { get; set; }
        public DbSet<ProductStopList> ProductsStopList { get; set; }
        public DbSet<OrderReturn> OrderReturns { get; set; }
        public DbSet<OrderReturnLine> OrderReturnLines { get; set; }
        public DbSet<OrderReturnIngredientLine> OrderReturnIngredientLines { get; set; }
        public DbSet<OrderReturnPayment> OrderReturnPayments { get; set; }
        public DbSet<DeliveryDetail> DeliveryDetails { get; set; }
        public DbSet<DeliveryAggregatorSetting> DeliveryAggregatorsSetting { get; set; }
        public DbSet<CallCenterOrderOutbox> CallCenterOrdersOutbox { get; set; }
        public DbSet<HallLayout> HallLayouts { get; set; }
        public DbSet<HallLayoutElement> HallLayoutElements { get; set; }
        public DbSet<HallLayoutSetting> HallLayoutsSetting { get; set; }
        public DbSet<HallLayoutGlobalSetting> HallLayoutGlobalSetting { get; set; }
        public DbSet<LabelUpdateLog> LabelUpdateLogs { get; set; }
        public DbSet<SmsConfig> SmsConfig { get; set; }
        public DbSet<SmsLog> SmsLogs { get; set; }
        public DbSet<SmsTemplate> SmsTemplates { get; set; }
        public DbSet<YandexMapToken> YandexMapTokens { get; set; }
        public DbSet<MxikPrefix> MxikPrefixes { get; set; }
        public DbSet<SynchronizationChangedModel> SynchronizationChangedModels { get; set; }
        public DbSet<QrchikSetting> QrchikSettings { get; set; }
        public DbSet<TasnifSetting> TasnifSettings { get; set; }
        public DbSet<TelviDor.Domain.Entities.Loyalty.LoyaltyCashbackSetting> LoyaltyCashbackSettings { get; set; }
        public DbSet<TelviDor.Domain.Entities.Loyalty.LoyaltyAllowedOrderType> LoyaltyAllowedOrderTypes { get; set; }
        public DbSet<TelviDor.Domain.Entities.Loyalty.LoyaltyAllowedPaymentMethod> LoyaltyAllowedPaymentMethods { get; set; }
        public DbSet<TelviDor.Domain.Entities.Loyalty.LoyaltyExcludedCategory> LoyaltyExcludedCategories { get; set; }
        public DbSet<TelviDor.Domain.Entities.Loyalty.LoyaltyExcludedProduct> LoyaltyExcludedProducts { get; set; }
        public DbSet<ReadyProductWarehouse> ReadyProductWarehouses { get; set; }
        public DbSet<ReadyProductCreation> ReadyProductCreations { get; set; }
        public DbSet<ReadyProductOutCome> ReadyProductOutComes { get; set; }
        public DbSet<ReadyProductRemoving> ReadyProductRemovings { get; set; }
        public DbSet<TableState> TableStates { get; set; }
        public DbSet<UserCard> UserCards { get; set; }
        public DbSet<StopListSetting> StopListSettings { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The index covers the pair (Token, Title), so the same Token may repeat under
            // different titles. Only the exact combination has to be unique.
            modelBuilder.Entity<VCRDevice>()
                 .HasIndex(x => new
                 {
                     x.Token,
                     x.Title
                 })
                 .IsUnique();

            // A unique index on Type allows at most one aggregator setting row per type value.
            modelBuilder.Entity<DeliveryAggregatorSetting>((entity) =>
            {
                entity.HasIndex((x) => x.Type).IsUnique();
            });

            modelBuilder.Entity<Worker>(entity =>
            {
                // Courier is an owned type, so its properties are stored as columns of the Worker
                // table and it has no key or table of its own.
                entity.OwnsOne(x => x.Courier);
            });
            modelBuilder.Entity<WorkerPermission>((entity) =>
            {
                // The composite unique index allows a worker to hold each permission Name once,
                // while different workers may share the same name.
                entity.HasIndex(x => new { x.WorkerId, x.Name })
                    .IsUnique();
                entity.Property((x) => x.Name).IsRequired();
            });
            modelBuilder.Entity<CancelReason>((entity) =>
            {
                entity.Property((x) => x.Title).IsRequired();
                // SyncId has a unique index here and on many other entities below. Inserting two
                // rows with the same SyncId fails at the database, so synchronization code has to
                // look up existing rows rather than insert blindly.
                entity.HasIndex((x) => x.SyncId).IsUnique();
            });
            // Location is owned, so it lives in the CustomerAddress table columns and is loaded
            // together with the address.
            modelBuilder.Entity<CustomerAddress>()
                .OwnsOne(x => x.Location);
            // Terminal is configured in several separate calls. EF Core merges all calls for the
            // same entity into one configuration, so Token and DisplayShortName each get their own
            // unique index.
            modelBuilder.Entity<Terminal>()
                .HasIndex(x => x.Token)
                .IsUnique();
            modelBuilder.Entity<Terminal>()
                .HasIndex(x => x.DisplayShortName)
                .IsUnique();
            // This unique index on Value is declared again further down. Calling HasIndex for the
            // same property set returns the same index, so the model ends up with a single index.
            modelBuilder.Entity<MxikPrefix>()
                .HasIndex(x => x.Value)
                .IsUnique();
            modelBuilder.Entity<Terminal>(entity =>
            {
                // OSFamily is stored as text through EF Core's built-in string conversion, and the
                // column is capped at 20 characters. A value whose text form is longer will not
                // fit.
                entity.Property(t => t.OSFamily).HasConversion<string>().HasMaxLength(20);
                entity.Property(t => t.OSName).HasMaxLength(100);
                entity.Property(t => t.OSVersion).HasMaxLength(50);
            });

            modelBuilder.Entity<SmsLog>(entity =>
            {
                entity.Property(t => t.Body).IsRequired();
                entity.Property(t => t.PhoneNumber).IsRequired();
                // TransactionId is unique, so the same transaction cannot be logged twice.
                entity.HasIndex(t => t.TransactionId).IsUnique();

                // With SetNull, deleting an Order keeps its SMS logs and clears their OrderId.
                // OrderId must therefore be nullable.
                entity.HasOne(t => t.Order)
                    .WithMany(t => t.SmsLogs)
                    .HasForeignKey(t => t.OrderId)
                    .OnDelete(DeleteBehavior.SetNull);
            });

            modelBuilder.Entity<SmsTemplate>(entity =>
            {
                entity.Property(t => t.Template).IsRequired();
                // A unique index on Type means only one template can exist for each template type.
                entity.HasIndex(t => t.Type).IsUnique();
            });
            modelBuilder.Entity<WebEvnovikSettingsKV>(entity =>
            {
                // The unique index on Key makes this table a key/value store where each key
                // appears once.
                entity.HasIndex(t => t.Key).IsUnique();
                entity.Property(t => t.Value).IsRequired();
            });

            modelBuilder.Entity<YandexMapToken>(entity =>
            {
                // Version is a row version and therefore a concurrency token. If another writer
                // changed the row after it was loaded, SaveChanges throws
                // DbUpdateConcurrencyException instead of overwriting it.
                entity.Property(t => t.Version).IsRowVersion();
                entity.Property(t => t.Token).IsRequired();
                entity.HasIndex(t => t.Token).IsUnique();
            });


            // The database generates history Ids when a row is inserted, so new history rows
            // should be added with the default Id.
            modelBuilder.Entity<InventoryWriteoffHistory>().Property(f => f.Id).ValueGeneratedOnAdd();

            // The write-off has two separately configured one-to-many relationships, to its
            // histories and to its items. Each history also owns its own item collection, so an
            // item can point to a write-off, to a history, or to both, through separate foreign
            // keys.
            modelBuilder.Entity<InventoryWriteoff>()
                .HasMany(x => x.InventoryWriteoffHistories)
                .WithOne(x => x.InventoryWriteoff)
                .HasForeignKey(x => x.InventoryWriteoffId);
            modelBuilder.Entity<InventoryWriteoff>()
                .HasMany(x => x.Items)
                .WithOne(x => x.InventoryWriteoff)
                .HasForeignKey(x => x.InventoryWriteoffId);
            modelBuilder.Entity<InventoryWriteoffHistory>()
                .HasMany(x => x.Items)
                .WithOne(x => x.InventoryWriteoffHistory)
                .HasForeignKey(x => x.InventoryWriteoffHistoryId);

            // The courier link is spelled out because Order can also reach Worker through other
            // navigations. By convention EF Core cannot decide which navigation pairs with
            // CourierOrders.
            modelBuilder.Entity<Order>()
                .HasOne(x => x.Courier)
                .WithMany(x => x.CourierOrders)
                .HasForeignKey(x => x.CourierId);

            // Shift has two navigations to Worker, one for the worker who opened it and one for
            // the worker who closed it. Each is mapped to its own inverse collection and foreign
            // key so the two are not mixed up.
            modelBuilder.Entity<Shift>()
                .HasOne(x => x.CreatedShiftWorker)
                .WithMany(z => z.CreatedShifts)
                .HasForeignKey(x => x.CreatedShiftWorkerId);

            modelBuilder.Entity<Shift>()
                .HasOne(x => x.ClosedShiftWorker)
                .WithMany(z => z.ClosedShifts)
                .HasForeignKey(x => x.ClosedShiftWorkerId);

            modelBuilder.Entity<WorkerShift>()
                .HasIndex(t => t.SyncId).IsUnique();

            // The same opener/closer pairing applies to WorkerShift: WorkerId goes with
            // CreatedWorkerShifts and WorkerClosedId goes with ClosedWorkerShifts.
            modelBuilder.Entity<WorkerShift>()
                .HasOne(x => x.Worker)
                .WithMany(z => z.CreatedWorkerShifts)
                .HasForeignKey(x => x.WorkerId);

            modelBuilder.Entity<WorkerShift>()
                .HasOne(x => x.WorkerClosed)
                .WithMany(z => z.ClosedWorkerShifts)
                .HasForeignKey(x => x.WorkerClosedId);


            #region Orders and Products
            modelBuilder.Entity<OrderOutComeItem>()
                .HasOne(x => x.Ingredient)
                .WithMany(z => z.OrderOutComeItems)
                .HasForeignKey(x => x.IngredientId);
            modelBuilder.Entity<Product>(entity =>
            {
                // Product has two relationships with ProductComboItem, one as the combo owner and
                // one as the included item. Pairing each collection with its inverse keeps them
                // from being treated as a single relationship.
                entity.HasMany(x => x.ProductComboItems)
                .WithOne(x => x.Product);
                entity.HasMany(x => x.ProductComboParents)
                .WithOne(x => x.ComboItem);
                entity.HasIndex(t => t.SyncId).IsUnique();
            });
            modelBuilder.Entity<ProductCategory>((entity =>
            {
                entity.HasIndex(t => t.SyncId).IsUnique();
            }));
            // The composite key (ProductId, PrinterPlaceId) makes this a join entity, so a product
            // can be linked to a given printer place at most once.
            modelBuilder.Entity<ProductPrinterPlace>()
                .HasKey(bc => new { bc.ProductId, bc.PrinterPlaceId });
            modelBuilder.Entity<ProductPrinterPlace>()
                .HasOne(bc => bc.Product)
                .WithMany(b => b.ProductPrinterPlaces)
                .HasForeignKey(bc => bc.ProductId);

            modelBuilder.Entity<ProductPrinterPlace>()
                .HasOne(bc => bc.PrinterPlace)
                .WithMany(c => c.ProductPrinterPlaces)
                .HasForeignKey(bc => bc.PrinterPlaceId);

            // The join between ingredient categories and ingredients is keyed the same way, so a
            // pair can appear only once.
            modelBuilder.Entity<IngredientCategoryIngredient>()
                .HasKey(bc => new { bc.IngredientCategoryId, bc.IngredientId });
            modelBuilder.Entity<IngredientCategoryIngredient>()
                .HasOne(bc => bc.Ingredient)
                .WithMany(b => b.IngredientCategoryIngredients)
                .HasForeignKey(bc => bc.IngredientId);
            modelBuilder.Entity<IngredientCategoryIngredient>()
                .HasOne(bc => bc.IngredientCategory)
                .WithMany(c => c.IngredientCategoryIngredients)
                .HasForeignKey(bc => bc.IngredientCategoryId);



            // The integer list is stored as one comma-separated string. For example, [3, 7] is
            // saved as "3,7" and read back as 3 and 7. Thanks to RemoveEmptyEntries, an empty
            // string reads as an empty sequence and "3,,7" still yields 3 and 7. Any entry that is
            // not a number makes int.Parse throw while the row is being loaded.
            modelBuilder.Entity<KioskProductPackageSetting>()
                .Property(p => p.AutoAddOneBagProductsIdList)
                .HasConversion(v => string.Join(",", v),
                               v => v.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => int.Parse(f)));


            // Suggestion product ids use the same comma-separated format and the same parsing
            // rules as the package setting above.
            modelBuilder.Entity<KioskSuggestionProduct>()
                .Property(p => p.SuggestionProductsIdList)
                .HasConversion(v => string.Join(",", v),
                v => v.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => int.Parse(f)));

            modelBuilder.Entity<OrderItem>()
                .HasOne(x => x.Order)
                .WithMany(z => z.OrderItems)
                .HasForeignKey(x => x.OrderId);
            // OrderItem points both to its current Order and to the order it came from through
            // FromOrderId. The two mappings are kept apart so items moved from another order stay
            // linked to both.
            modelBuilder.Entity<OrderItem>()
             .HasOne(x => x.FromOrder)
             .WithMany(z => z.FromAnotherOrderOrderItems)
             .HasForeignKey(x => x.FromOrderId);

            // Only one stop-list entry can exist for each ProductId.
            modelBuilder.Entity<ProductStopList>()
                .HasIndex(p => p.ProductId).IsUnique();

            #endregion

            #region HallLayout
            modelBuilder.Entity<HallLayout>(e =>
            {
                // The excluded terminal ids go through the IntIEnumerableToJsonConverter from the
                // Converters namespace, both when saved and when loaded.
                e.Property(x => x.ExcludeTerminalsId)
                    .HasConversion(new IntIEnumerableToJsonConverter());

                e.HasIndex(t => t.SyncId).IsUnique();
            });

            modelBuilder.Entity<HallLayoutSetting>((entity) =>
            {
                // The unique index on HallLayoutId gives each hall layout at most one setting row.
                entity.HasIndex(t => t.HallLayoutId).IsUnique();
                entity.HasIndex(t => t.SyncId).IsUnique();
            });

            modelBuilder.Entity<HallLayoutElement>(e =>
            {
                // Within one layout, a table can be placed by only one element.
                e.HasIndex(t => new { t.HallLayoutId, t.TableId })
                    .IsUnique();

                e.HasIndex(t => t.SyncId).IsUnique();
            });

            #region OrderItem
            modelBuilder.Entity<OrderItem>(e =>
            {
                // Labels is a PostgreSQL text array column and may be null. RemovedOrderItem uses
                // the same column shape, presumably so its labels can be carried over unchanged.
                e.Property(x => x.Labels)
                .HasColumnType("text[]")
                .IsRequired(false);
            });

            modelBuilder.Entity<RemovedOrderItem>()
                .Property(e => e.Labels)
                .HasColumnType("text[]")
                .IsRequired(false);
            #endregion
            #region Order
            // UnionedTablesIdList is stored in a PostgreSQL jsonb column.
            modelBuilder.Entity<Order>()
                .Property(p => p.UnionedTablesIdList)
                .HasColumnType("jsonb");
            #endregion
            #endregion

            // The soft-delete filters are applied at this point in the configuration. Query
            // filters set on the same entities later on would take part in the same model setup.
            ConfigureSoftDelete(modelBuilder);


            #region Didox
            modelBuilder.Entity<DidoxDocument>().HasIndex(bc => new { bc.DidoxId }).IsUnique();
            modelBuilder.Entity<Mark>(entity =>
            {
                // Kiz and Nomupak are configured in two separate calls on Mark. Both run through
                // StringEnumerableToJsonConverter, and EF Core merges the calls into one entity
                // configuration.
                entity.Property(e => e.Kiz).HasConversion(new StringEnumerableToJsonConverter());
            });
            modelBuilder.Entity<Mark>(entity =>
            {
                entity.Property(e => e.Nomupak).HasConversion(new StringEnumerableToJsonConverter());
            });
            #endregion

            #region PREORDER

            modelBuilder.Entity<PreOrder>((entity) =>
            {
                entity.HasIndex(e => e.SyncId).IsUnique();
            });

            modelBuilder.Entity<PrePayment>((entity) =>
            {
                entity.HasIndex(e => e.SyncId).IsUnique();
            });
            #endregion

            #region RecipeSnapshoot
            // The filter on the quoted "ToDate" column makes ProductId unique only among rows
            // whose ToDate is null. A product can have many closed snapshots but only one open
            // one, so a new snapshot can be inserted only after the current one has its ToDate
            // set.
            modelBuilder.Entity<RecipeSnapshoot>().HasIndex(x => x.ProductId).IsUnique().HasFilter("\"ToDate\" IS NULL");
            #endregion

            modelBuilder.Entity<MxikPrefix>((entity) =>
            {
                entity.HasIndex(e => e.Value).IsUnique();
            });

            #region ACCOUNT
            // SyncId is unique for both transactions and their history rows.
            modelBuilder.Entity<AccountTransaction>().HasIndex(t => t.SyncId).IsUnique();
            modelBuilder.Entity<AccountTransactionHistory>().HasIndex(t => t.SyncId).IsUnique();

            // Restrict blocks deleting a WorkerShift while any transaction still refers to it,
            // whether through WorkerShiftId or, below, through FromWorkerShiftId.
            modelBuilder.Entity<AccountTransaction>()
                .HasOne(x => x.WorkerShift)
                .WithMany(t => t.Transactions)
                .HasForeignKey(t => t.WorkerShiftId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<AccountTransaction>()
                .HasOne(x => x.FromWorkerShift)
                .WithMany(t => t.CorrectionTransactions)
                .HasForeignKey(t => t.FromWorkerShiftId)
                .OnDelete(DeleteBehavior.Restrict);

            // Both transaction tables use row versions, so concurrent edits to the same
            // transaction or history row fail with a concurrency exception rather than silently
            // overwriting each other.
            modelBuilder.Entity<AccountTransaction>().Property(x => x.Version).IsRowVersion();
            modelBuilder.Entity<AccountTransactionHistory>().Property(x => x.Version).IsRowVersion();

            #endregion

            base.OnModelCreating(modelBuilder);
        }


        private void ConfigureSoftDelete(ModelBuilder modelBuilder)
        {
            // This scans only the assembly that defines ISoftDelete and keeps concrete classes
            // that implement it. A matching class in another assembly would get no filter.
            var types = typeof(TelviDor.Domain.Entities.Common.ISoftDelete).Assembly
                    .GetTypes()
                    .Where(type => typeof(TelviDor.Domain.Entities.Common.ISoftDelete).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract);

            foreach (var item in types)
            {
                // modelBuilder.Entity(Type) also adds the class to the model even when it has no
                // DbSet above. The filter can be bypassed per query with IgnoreQueryFilters.
                modelBuilder.Entity(item).HasQueryFilter(GenerateQueryFilterLambdaExpression(item));
            }
        }

        private LambdaExpression GenerateQueryFilterLambdaExpression(Type type)
        {


            // The filter is built as an expression tree because the entity type is known only at
            // run time, so a typed lambda cannot be written here.
            var newParam = Expression.Parameter(type, "e");

            var constantFalse = Expression.Constant(false);

            // PropertyOrField looks up IsDeleted by name on the concrete type, which gives e =>
            // e.IsDeleted == false. Rows with IsDeleted set to true drop out of every query on
            // that entity, including queries that include it as a navigation.
            var binaryExpression = Expression.Equal(Expression.PropertyOrField(newParam, nameof(TelviDor.Domain.Entities.Common.ISoftDelete.IsDeleted)), constantFalse);

            return Expression.Lambda(binaryExpression, newParam);
        }


    }

}
