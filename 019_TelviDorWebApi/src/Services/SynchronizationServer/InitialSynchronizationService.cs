/*
 * Collects a full snapshot of the database into synchronization records, stores them, and then has
 * the sender send whatever records are stored. StartSync keeps a flag in the memory cache so a
 * second call made during a run returns at once. SyncInner only collects when the
 * SynchronizationChangedModels table is empty; otherwise it goes straight to sending.
 * ReadAndSaveData loads each entity set, maps rows with MapperHelper.Map or the mapper provider,
 * and adds them to the model creator's shared Builder. It then builds the records and saves them
 * in one batch, so the Builder state is shared by every Handle method within a run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Mapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TelviDor.Synchronization.Api.Contracts.Models;
using WebSocket = System.Net.WebSockets.WebSocket;

namespace TelviDor.WebApi.Services.SynchronizationServer
{
    public class InitialSynchronizationService : IInitialSynchronizationService
    {
        private readonly ILogger<InitialSynchronizationService> _logger;
        private readonly IWebHostEnvironment _webHostEnvironment;
        private readonly ISynchronizationSender _synchronizationSender;
        private readonly ISynchronizationMapperProvider _synchronizationMapperProvider;
        private readonly ISynchronizationModelCreator _synchronizationModelCreator;
        private readonly IMemoryCache _memoryCache;
        private readonly TelviDorDbContext _dbContext;

        public InitialSynchronizationService(ILogger<InitialSynchronizationService> logger, 
            IWebHostEnvironment webHostEnvironment, 
            ISynchronizationSender synchronizationSender,
            ISynchronizationMapperProvider synchronizationMapperProvider, 
            ISynchronizationModelCreator synchronizationModelCreator, IMemoryCache memoryCache, TelviDorDbContext dbContext)
        {
            _logger = logger;
            _webHostEnvironment = webHostEnvironment;
            _synchronizationSender = synchronizationSender;
            _synchronizationMapperProvider = synchronizationMapperProvider;
            _synchronizationModelCreator = synchronizationModelCreator;
            _memoryCache = memoryCache;
            _dbContext = dbContext;
            // The mapper provider receives the same model creator whose Builder this class fills,
            // and this happens on each construction, before any StartSync call.
            synchronizationMapperProvider.SetSynchronizationBuilder(synchronizationModelCreator);
        }

        /// <summary>
        /// Exceptions from collecting, saving or sending are logged here and not rethrown, so
        /// callers cannot tell a failed run from a successful one.
        /// </summary>
        public async Task StartSync()
        {
            bool ownsFlag = false;
            try
            {
                if (!_memoryCache.TryGetValue("InitialSync", out bool isRunning))
                {
                    // A sliding expiration of TimeSpan.MaxValue means the entry does not expire
                    // with time, so the flag normally lasts until the finally block removes it.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.MaxValue);
                    _memoryCache.Set<bool>("InitialSync", true, cacheEntryOptions);
                    ownsFlag = true;
                }
                else
                {
                    // A second caller returns at once without waiting. The finally block leaves
                    // the flag that the running call set in place.
                    _logger.LogWarning("Syncing is running");
                    return;
                }
                await SyncInner();
            }
            catch (Exception e)
            {
                _logger.LogError($"Error while initial send data {e}");
            }
            finally
            {
                // The flag is removed even after an exception, so a failed run does not block the
                // next call.
                if (ownsFlag)
                    _memoryCache.Remove("InitialSync");
            }
        }

        private async Task SyncInner()
        {
            // Any stored record at all skips collection. An empty table triggers a full reload,
            // and a table with even one row leads only to sending what is already there.
            bool alreadyStored = await _dbContext.SynchronizationChangedModels.AnyAsync();
            if (!alreadyStored)
            {
                await ReadAndSaveData();
            }
            
            await _synchronizationSender.SendStoredData();
        }
        
        /// <summary>
        /// The Builder is filled in a fixed order: customers, addresses, then each Handle method in
        /// turn, and finally ready product warehouses and warehouses. Build then returns every
        /// record gathered during the run.
        /// </summary>
        private async Task<List<SynchronizationChangedModel>> ReadAndSaveData()
        {
            // Every Handle method that takes the setting reads its flags without a null check, so
            // a setting row must exist for collection to get past HandleProviders.
            var setting = await _dbContext.SynchronizationSetting.FirstOrDefaultAsync();
            
            var allcustomers = await _dbContext.Customers.AsNoTracking().ToListAsync();
            var allCustomerAddresses = await _dbContext.CustomerAddresses.AsNoTracking().ToListAsync();
            var allReadyProductWarehouses = await _dbContext.ReadyProductWarehouses.AsNoTracking().ToListAsync();
            var allWarehouses = await _dbContext.Warehouses.AsNoTracking().ToListAsync();

            // Rows are passed to the Builder in slices. For example, with 1203 customers the loop
            // starts at offsets 0, 500 and 1000 and adds arrays of 500, 500 and 203. With no
            // customers, the loop body never runs.
            var slice = 500;
            int customerCount = 0;
            while (customerCount < allcustomers.Count)
            {
                // Select is deferred, so MapperHelper.Map runs only when AddDataAsNewArrayJson
                // enumerates the slice.
                var customerSyncs = allcustomers.Skip(customerCount).Take(slice).Select(x =>
                {
                    return MapperHelper.Map(x);
                });
                _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(customerSyncs, 100);
                customerCount += slice;
            }

            // Addresses use the same 500-row slicing as customers.
            int adjressCount = 0;
            while (adjressCount < allCustomerAddresses.Count)
            {
                var customerAddressSyncs = allCustomerAddresses.Skip(adjressCount).Take(slice).Select(x =>
                {
                    return MapperHelper.Map(x);
                });
                _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(customerAddressSyncs, 105);
                adjressCount += slice;
            }

            // These calls run in sequence and each adds to the same Builder. The calls that take
            // the setting return early when their flag is off, which leaves their data out of the
            // snapshot.
            await HandleProviders(setting);
            await HandleWorkers(setting);
            await HandleHallAndTables(setting);
            await HandleCategoriesAndProducts(setting);
            await HandleIngredeints(setting);
            await HandleShifts(setting);
            await HandleOrder(setting);
            await HandleIncomeAndItems();
            await HandleRecipeAndItems();
            // Ready product warehouses and warehouses are added whole, in one call each, without
            // slicing and without a setting check.
            _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(allReadyProductWarehouses.Select(x => MapperHelper.Map(x)), 118)
                .AddDataAsNewArrayJson(allWarehouses.Select(x => MapperHelper.Map(x)), 119);
            
            var builded = _synchronizationModelCreator.Builder.Build();
            // Records are added once per Url group and saved together in one SaveChangesAsync
            // call, so a failure leaves none of the groups stored and the next run collects again.
            foreach (var x in builded.GroupBy(x=>x.Url))
            {
                 // LongCount walks the group once to log how many records each Url has before they
                 // are added.
                 _logger.LogInformation($"{x.Key}-{x.LongCount()}");
                await _dbContext.AddRangeAsync(x);
            }
            await _dbContext.SaveChangesAsync();

            return builded;
        }

        /// <summary>
        /// Workers are mapped one at a time through the mapper provider, and each call is awaited
        /// before the next starts.
        /// </summary>
        private async Task HandleWorkers(SynchronizationSetting setting)
        {
            if (!setting.SyncWorkers)
                return;
            var allWorkers = await _dbContext.Workers.AsNoTracking().ToListAsync();
            foreach (var x in allWorkers)
            {
               await _synchronizationMapperProvider.MapWorker(x);
            }
        }

        /// <summary>
        /// All providers are mapped and added in a single AddNew call.
        /// </summary>
        private async Task HandleProviders(SynchronizationSetting setting)
        {
            if (!setting.SyncProviders)
                return;
            var all = await _dbContext.Providers.AsNoTracking().ToListAsync();
            _synchronizationModelCreator.Builder.AddNew(all.Select(f=>MapperHelper.Map(f)), 149);
        }

        /// <summary>
        /// Halls are added before tables in one chained call.
        /// </summary>
        private async Task HandleHallAndTables(SynchronizationSetting setting)
        {
            if (!setting.SyncHallsAndTables)
                return;
            var allHalls = await _dbContext.Halls.AsNoTracking().ToListAsync();
            var all = await _dbContext.Tables.AsNoTracking().ToListAsync();
            _synchronizationModelCreator.Builder
                .AddNew(allHalls.Select(f=>MapperHelper.Map(f)), 159)
                .AddNew(all.Select(f=>MapperHelper.Map(f)), 160);
        }

        /// <summary>
        /// Categories and products are loaded without AsNoTracking, so the context tracks them. The
        /// SaveChangesAsync call in ReadAndSaveData will also save any changes made to these
        /// entities.
        /// </summary>
        private async Task HandleCategoriesAndProducts(SynchronizationSetting setting)
        {
            // The flag check comes before any query, so no rows are loaded or tracked when the
            // flag is off.
            if (!setting.SyncCategoriesAndProducts)
                return;
            var allCategories = await _dbContext.ProductCategories.ToListAsync();
            var all = await _dbContext.Products.ToListAsync();
            
            _synchronizationModelCreator.Builder
                .AddNew(allCategories.Select(f=>MapperHelper.Map(f)), 170)
                .AddNew(all.Select(f=>MapperHelper.Map(f)), 171);
        }

        private async Task HandleIngredeints(SynchronizationSetting setting)
        {
            if (!setting.SyncIngredeints)
                return;
            var all = await _dbContext.Ingredients.AsNoTracking().ToListAsync();
            _synchronizationModelCreator.Builder.AddNew(all.Select(f=>MapperHelper.Map(f)), 179);
        }

        /// <summary>
        /// Both sets are loaded before mapping starts. Every Shift is mapped first, then every
        /// WorkerShift, through MapShift overloads chosen by the loop variable's type.
        /// </summary>
        private async Task HandleShifts(SynchronizationSetting setting)
        {
            if (!setting.SyncShifts)
                return;
            var allShifts = await _dbContext.Shifts.AsNoTracking().ToListAsync();
            var allWorkerShifts = await _dbContext.WorkerShifts.AsNoTracking().ToListAsync();
            foreach (Shift x in allShifts)
            {
               await _synchronizationMapperProvider.MapShift(x);
            }

            foreach (WorkerShift x in allWorkerShifts)
            {
              await  _synchronizationMapperProvider.MapShift(x);
            }
        }

        /// <summary>
        /// All six order-related tables are read into memory before any mapping. The batches are
        /// then processed in a fixed order: orders, order items, removed items, payments, debts and
        /// paid debts.
        /// </summary>
        private async Task HandleOrder(SynchronizationSetting setting)
        {

            if(!setting.SyncOrders)
                return;
            
            // Orders use slices of 1000 rather than 500. For example, 2500 orders give MapOrders
            // calls with 1000, 1000 and 500 rows.
            var slice = 1000;
            var allOrders = await _dbContext.Orders.AsNoTracking().ToListAsync();
            var allOrderItems = await _dbContext.OrderItems.AsNoTracking().ToListAsync();
            var allRemovedOrderItems = await _dbContext.RemovedOrderItems.AsNoTracking().ToListAsync();
            var allOrderPayments = await _dbContext.OrderPayments.AsNoTracking().ToListAsync();
            var allOrderDebts = await _dbContext.OrderDebts.AsNoTracking().ToListAsync();
            var allPaidOrderDebts = await _dbContext.PayedOrderDebts.AsNoTracking().ToListAsync();

            int orderCount = 0;
            while (orderCount < allOrders.Count)
            {
                await _synchronizationMapperProvider.MapOrders(allOrders.Skip(orderCount).Take(slice));
                orderCount += slice;
            }

            int orderItemCount = 0;
            while (orderItemCount < allOrderItems.Count)
            {
                // Each slice is handed to the provider as a deferred Skip/Take sequence, which is
                // enumerated only inside the provider.
                await _synchronizationMapperProvider.MapOrderItems(allOrderItems.Skip(orderItemCount).Take(slice));
                orderItemCount += slice;
            }

            int removedCount = 0;
            while (removedCount < allRemovedOrderItems.Count)
            {
                await _synchronizationMapperProvider.MapRemovedOrderItems(allRemovedOrderItems.Skip(removedCount).Take(slice));
                removedCount += slice;
            }
            
            int orderPaymentCount = 0;
            while (orderPaymentCount < allOrderPayments.Count)
            {
                // Unlike the other order batches, payments are mapped here with MapperHelper.Map
                // and added directly to the Builder, still in slices of 1000.
                var orderPayments = allOrderPayments.Skip(orderPaymentCount).Take(slice).Select(x =>
                {
                    return MapperHelper.Map(x);
                });
                _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(orderPayments, 228);
                orderPaymentCount += slice;
            }

            // Debts are mapped one by one through the provider, while paid debts are added all at
            // once just after.
            foreach (OrderDebt x in allOrderDebts)
            {
                await _synchronizationMapperProvider.MapOrderDebt(x);
            }
            _synchronizationModelCreator.Builder.AddNew(allPaidOrderDebts.Select(x=>MapperHelper.Map(x)), 234);
    
        }

        /// <summary>
        /// Unlike the setting-based methods, this one has no setting parameter, so recipes and
        /// recipe items are always included.
        /// </summary>
        private async Task HandleRecipeAndItems()
        {
            var allRecipes = await _dbContext.Recipes.AsNoTracking().ToListAsync();
            var allRecipeItems = await _dbContext.RecipeItems.AsNoTracking().ToListAsync();
            _synchronizationModelCreator.Builder.AddNew(allRecipes.Select(x=>MapperHelper.Map(x)), 241)
                .AddNew(allRecipeItems.Select(x=>MapperHelper.Map(x)), 242);
        }

        /// <summary>
        /// Incomes and income items are always included and are added in one chained call, incomes
        /// first.
        /// </summary>
        private async Task HandleIncomeAndItems()
        {
            var allIncomes = await _dbContext.Incomes.AsNoTracking().ToListAsync();
            var allIncomeItems = await _dbContext.IncomeItems.AsNoTracking().ToListAsync();
            _synchronizationModelCreator.Builder.AddNew(allIncomes.Select(x=>MapperHelper.Map(x)), 250)
                .AddNew(allIncomeItems.Select(x=>MapperHelper.Map(x)), 251);
        }
    }
}
