/*
 * Pushes locally changed rows to a remote synchronization API in two phases. First,
 * SendStoredDataInner calls one Get* method per entity type, in a fixed order; each loads the rows
 * whose NeedSync flag is set, maps them to DTOs and queues a FunctionPresentation pairing a send
 * step with a mark-as-sent step. Second, the queued pairs run in the same order: each DTO is
 * serialized and posted one at a time, and the ids that succeeded get NeedSync cleared and saved.
 * A static semaphore and an "IsSync" memory-cache flag keep runs from overlapping, and the first
 * failed request stops the whole run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Mapper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Formatting = Newtonsoft.Json.Formatting;
using JsonConvert = Newtonsoft.Json.JsonConvert;

namespace TelviDor.WebApi.Services.SynchronizationServer
{
    /// <summary>
    /// Builds and sends the synchronization queue, and serves as the ISynchronizationSender
    /// implementation.
    /// </summary>
    public class SynchronizationSender2 : ISynchronizationSender
    {
        /// <summary>
        /// Static, so it is shared by every instance in the process; with a count of one, only one
        /// SendStoredDataInner can run at a time, even across scoped instances.
        /// </summary>
        private static SemaphoreSlim _semaphoreSlim;

        /// <summary>
        /// Used to read pending rows and to save the cleared NeedSync flags. The Get* queries track
        /// their entities, which MakeEntitySended relies on when it looks them up through the
        /// ChangeTracker.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Holds the "IsSync" flag that ISyncingNow sets and SendStoredDataInner removes when it
        /// finishes.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        /// <summary>
        /// Maps the entity types that need extra lookups (workers, shifts, worker shifts, orders,
        /// order debts, removed order items) to their DTOs; its calls are awaited one entity at a
        /// time.
        /// </summary>
        private readonly ISynchronizationBuilderV2 _synchronizationBuilderV2;
        /// <summary>
        /// Performs the actual HTTP call for each serialized DTO; see the single-DTO MakeRequest.
        /// </summary>
        private readonly ISynchronizationBaseApiService _synchronizationBaseApiService;
        private readonly ILogger<SynchronizationSender> _logger;


        /// <summary>
        /// Creates the shared semaphore once per process, before any instance is built.
        /// </summary>
        static SynchronizationSender2()
        {
            _semaphoreSlim = new SemaphoreSlim(1);
        }
        /// <summary>
        /// Taken from the application state at construction. When it is Server, the Get* methods
        /// for categories, products, workers, unit types, ingredients, providers and incomes queue
        /// nothing.
        /// </summary>
        public SynchronizationType SynchronizationType { get; }

        /// <summary>
        /// The send queue, filled by the Get* methods in the order SendStoredDataInner calls them
        /// and then walked front to back.
        /// </summary>
        public List<FunctionPresentation> ListofFunctions { get; } = new List<FunctionPresentation>();

        public SynchronizationSender2(TelviDorDbContext dbContext, IApplicationStateProvider applicationStateProvider,
            IMemoryCache memoryCache, ISynchronizationBuilderV2 synchronizationBuilderV2,
            ISynchronizationBaseApiService synchronizationBaseApiService, ILogger<SynchronizationSender> logger)
        {
            _dbContext = dbContext;
            _memoryCache = memoryCache;
            _synchronizationBuilderV2 = synchronizationBuilderV2;
            _synchronizationBaseApiService = synchronizationBaseApiService;
            _logger = logger;
            // Captured once here, so a change in application state after construction does not
            // affect this instance.
            SynchronizationType = applicationStateProvider.SynchronizationType;
            // Set on the shared context before any query or save, so it holds for every
            // SaveChangesAsync that MakeEntitySended issues.
            _dbContext.MakeSynacble = false;
        }

        /// <summary>
        /// Entry point. It returns without doing anything unless syncing is enabled, the network
        /// responds and no other run holds the "IsSync" flag; otherwise it runs the full
        /// collect-and-send pass under the semaphore.
        /// </summary>
        public async Task SendStoredData()
        {
            // Only the first settings row is read; its CanSync flag is the master switch for the
            // run.
            var synchronizationSetting = await _dbContext.SynchronizationSetting.FirstOrDefaultAsync();

            // The conditions are evaluated left to right and short-circuit. ISyncingNow is reached
            // only when syncing is enabled and the ping succeeded, and reaching it sets the flag
            // as a side effect.
            if (synchronizationSetting.CanSync == false || HasInternet() == false || ISyncingNow())
            {
                return;
            }

            try
            {
                // Waiting happens inside the try, and the semaphore is released in the finally
                // once the inner run ends, whether it returns early or throws.
                await _semaphoreSlim.WaitAsync();

                await SendStoredDataInner();
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Collects every pending entity type, then sends the queue in that order. The order means
        /// parent records (categories before products, customers before addresses, shifts before
        /// worker shifts, halls before tables) reach the remote side before rows that refer to
        /// them. The finally always clears the "IsSync" flag so the next SendStoredData call can
        /// start.
        /// </summary>
        private async Task SendStoredDataInner()
        {
            _logger.LogInformation("Strat Synchronization 2");
            try
            {
            // Each Get* call only queries and queues; no network traffic happens until the loop
            // below.
            await GetCategories();

            await GetProducts();

            await GetWorkers();

            await GetCustomers();

            await GetCustomerAddresses();

            await GetShifts();

            await GetWorkerShifts();

            await GetHalls();

            await GetTables();

            // Orders are queued before GetRemovedOrderItems, and both read the same NeedSync
            // removed order items. Those items therefore go out nested inside their orders and
            // then again as a separate batch.
            await GetOrders();

            await GetOrderDebts();

            await GetPayedOrderDebts();

            await GetRemovedOrderItems();

            await GetUnitTypes();

            await GetIngredients();

            await GetProviders();

            await GetIncomes();

            await GetIngredientWarehouses();

            await GetRecipes();

            await GetProviderPaymentTransaction();

            await GetPaymentTransactionCategory();

            await GetPaymentTransaction();

            await GetRemovedEntities();

                // Connectivity is checked again after the collection phase, since the queries
                // above can take time; if the ping fails, nothing is sent and NeedSync flags stay
                // set for the next run.
                if (HasInternet() == false)
                {
                    return;
                }

                // Batches run strictly in sequence. A failed batch stops the loop, so later entity
                // types wait for the next run rather than being sent ahead of data they may depend
                // on.
                foreach (var functionPresentation in ListofFunctions)
                {
                    // Returns whether every DTO in the batch was accepted, plus the ids of those
                    // that were accepted before any failure.
                    var (isSuccess, successIds) = await functionPresentation.MakeRequest();

                    if (isSuccess == false)
                    {
                        // Partial progress is still recorded. For example, if a batch holds ids 5,
                        // 7 and 9 and 7 fails, successIds is [5]: entity 5 has NeedSync cleared,
                        // while 7 and 9 stay pending.
                        await functionPresentation.UpdateEntity(successIds);

                        return;
                    }

                    await functionPresentation.UpdateEntity(successIds);
                }
            }
            finally
            {
                _logger.LogInformation("Completed Synchronization");
                // Removing the key lets ISyncingNow treat the next call as idle, even when the run
                // threw.
                _memoryCache.Remove("IsSync");
            }
        }

        /// <summary>
        /// Queues DELETE requests for rows recorded as removed. Each DTO carries the deleted
        /// entity's id for the remote side and the RemovedEntity row's own id, so the right
        /// tracking row can be marked as sent.
        /// </summary>
        private async Task GetRemovedEntities()
        {
            var entities = await _dbContext.RemovedEntities.Where(x => x.NeedSync).ToListAsync();

            var result = new List<RemovedEntityDto>();

            foreach (var entity in entities)
            {
                // Translates the stored entity name into a remote URL fragment; an empty result
                // means the type has no remote endpoint.
                var apiUrl = EntityToUrl.GetApiUrl(entity.Entity);

                if (apiUrl == string.Empty)
                {
                    // Detaching drops the row from the change tracker, so
                    // MakeEntitySended<RemovedEntity> cannot clear its NeedSync flag. It stays
                    // pending and is fetched again on every run.
                    _dbContext.Entry(entity).State = EntityState.Detached;

                    continue;
                }

                result.Add(new RemovedEntityDto()
                {
                    Id = entity.EntityId,
                    Uri = apiUrl,
                    ObjectId = entity.Id
                });
            }

            // Only this batch uses DELETE; all other batches take MakeRequest's default POST.
            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(result, HttpMethods.Delete),
                ids => MakeEntitySended<RemovedEntity>(ids)));
        }

        /// <summary>
        /// Maps pending payment transactions field by field to their DTO and queues them as a POST
        /// batch.
        /// </summary>
        private async Task GetPaymentTransaction()
        {
            var entities = await _dbContext.PaymentTransactions.Where(x => x.NeedSync).ToListAsync();

            // Select is deferred, so the mapping runs when the send loop enumerates the batch,
            // using the entities already loaded and tracked here.
            var mapped = entities.Select(x => new PaymentTransactionDto()
            {
                Amount = x.Amount,
                AssignedToWorkerId = x.AssignedToWorkerId,
                Comment = x.Comment,
                CreatedAt = x.CreatedAt,
                CreatedWorkerId = x.CreatedWorkerId,
                Id = x.Id,
                PaymentMethod = x.PaymentMethod,
                PaymentTransactionCategoryItemId = x.PaymentTransactionCategoryItemId,
                PaymentTransactionType = x.PaymentTransactionType,
                ShiftId = x.ShiftId
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<PaymentTransaction>(ids)));
        }

        /// <summary>
        /// Queues pending provider payment transactions as a POST batch.
        /// </summary>
        private async Task GetProviderPaymentTransaction()
        {
            var entities = await _dbContext.ProviderPaymentTransactions.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new ProviderPaymentTransactionDto()
            {
                Amount = x.Amount,
                CreatedAt = x.CreatedAt,
                ProviderId = x.ProviderId,
                ShiftId = x.ShiftId,
                WorkerId = x.WorkerId,
                Id = x.Id
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<ProviderPaymentTransaction>(ids)));
        }

        /// <summary>
        /// Loads pending payment transaction categories with their items, so each category DTO
        /// carries its items nested inside it.
        /// </summary>
        private async Task GetPaymentTransactionCategory()
        {
            var entities = await _dbContext.PaymentTransactionCategories
                .Include(x => x.PaymentTransactionCategoryItems)
                .Where(x => x.NeedSync)
                .ToListAsync();

            var mapped = entities.Select(x => new PaymentTransactionCategoryDto()
            {
                Id = x.Id,
                Title = x.Title,
                PaymentTransactionCategoryItems = x.PaymentTransactionCategoryItems.Select(f =>
                    new PaymentTransactionCategoryItemDto()
                    {
                        Title = f.Title,
                        PaymentTransactionCategoryId = f.PaymentTransactionCategoryId,
                        Id = f.Id
                    })
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<PaymentTransactionCategory>(ids)));
        }

        /// <summary>
        /// Queues pending recipes with their recipe items nested. CreatedAt is filled from the
        /// entity's Created field.
        /// </summary>
        private async Task GetRecipes()
        {
            var entities = await _dbContext.Recipes.Include(x => x.RecipeItems).Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new RecipeDto
            {
                CreatedAt = x.Created,
                Id = x.Id,
                ProductId = x.ProductId,
                RecipeItems = x.RecipeItems.Select(f => new RecipeItemDto
                {
                    Id = f.Id,
                    ConsumeCount = f.ConsumeCount,
                    IngredientId = f.IngredientId,
                    LossCount = f.LossCount,
                    LossUnitType = f.LossUnitType,
                    RecipeId = f.RecipeId,
                    TotalCount = f.TotalCount
                })
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<Recipe>(ids)));
        }

        /// <summary>
        /// Queues pending warehouse rows. The entity's Created and LastUpdated values fill the
        /// DTO's CreatedAt and LastUpdatedAt.
        /// </summary>
        private async Task GetIngredientWarehouses()
        {
            var entities = await _dbContext.Warehouses.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new IngredinetWarehouseDto()
            {
                Count = x.Count,
                CreatedAt = x.Created,
                Id = x.Id,
                IngredientId = x.IngredientId,
                LastUpdatedAt = x.LastUpdated
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<Warehouse>(ids)));
        }

        /// <summary>
        /// Queues pending payments made against order debts.
        /// </summary>
        private async Task GetPayedOrderDebts()
        {
            var entities = await _dbContext.PayedOrderDebts.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new PayedOrderDebtDto()
            {
                Amount = x.Amount,
                CreatedAt = x.Created,
                OrderDebtId = x.OrderDebtId,
                ShiftId = x.ShiftId,
                WorkerId = x.WorkerId,
                Id = x.Id,
                PaymentMethod = x.PaymentMethod
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<PayedOrderDebt>(ids)));
        }

        /// <summary>
        /// Maps each pending order debt through the builder, awaiting one at a time, and queues the
        /// list as a POST batch.
        /// </summary>
        private async Task GetOrderDebts()
        {
            var entities = await _dbContext.OrderDebts.Where(x => x.NeedSync).ToListAsync();

            var result = new List<OrderDebtDto>();

            foreach (var item in entities)
            {
                var mapped = await _synchronizationBuilderV2.MapOrderDebt(item);

                result.Add(mapped);
            }

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(result),
                ids => MakeEntitySended<OrderDebt>(ids)));
        }

        /// <summary>
        /// Sends one synchronous ping and treats anything but IPStatus.Success as offline. A
        /// PingException also counts as offline; other exceptions from Send propagate to the
        /// caller.
        /// </summary>
        private bool HasInternet()
        {
            Ping ping = new Ping();

            try
            {
                PingReply pr = ping.Send("www.google.com.mx");

                return pr.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
        }

        /// <summary>
        /// Acts as a test-and-set on the "IsSync" cache key. If the key is missing, it stores true
        /// and returns false, so the caller proceeds and owns the run. If the key is present, it
        /// returns the stored value. The key is removed only in SendStoredDataInner's finally.
        /// </summary>
        private bool ISyncingNow()
        {
            if (_memoryCache.TryGetValue("IsSync", out bool isSync) == false)
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.MaxValue);

                _memoryCache.Set("IsSync", true, cacheEntryOptions);

                return false;
            }

            return isSync;
        }

        /// <summary>
        /// Filters a changed-model description against the per-area switches in the settings. Each
        /// disabled area rejects models whose URL contains the listed fragment, and the first match
        /// returns false. Because the match is by substring, "customer" also rejects a URL such as
        /// "customer-addresses", and "order" rejects any URL containing that word. Anything not
        /// rejected returns true.
        /// </summary>
        private bool CanSyncTable(SynchronizationChangedModel model,
            SynchronizationSetting synchronizationSetting)
        {
            if (synchronizationSetting.SyncCategoriesAndProducts == false)
            {
                if (model.UrlName.Contains("products") || model.UrlName.Contains("categories"))
                {
                    return false;
                }
            }

            if (synchronizationSetting.SyncCustomersAndAddressess == false)
            {
                if (model.UrlName.Contains("customer"))
                {
                    return false;
                }
            }

            if (synchronizationSetting.SyncHallsAndTables == false)
            {
                if (model.UrlName.Contains("hall") || model.Url.Contains("tables"))
                {
                    return false;
                }
            }

            if (synchronizationSetting.SyncIncomesAndItems == false)
            {
                if (model.UrlName.Contains("income"))
                {
                    return false;
                }
            }

            if (synchronizationSetting.SyncIngredeints == false)
            {
                if (model.UrlName.Contains("ingredients"))
                {
                    return false;
                }
            }

            if (synchronizationSetting.SyncOrders == false)
            {
                if (model.UrlName.Contains("order"))
                {
                    return false;
                }
            }

            if (synchronizationSetting.SyncProviders == false)
            {
                if (model.UrlName.Contains("provider"))
                {
                    return false;
                }
            }

            if (synchronizationSetting.SyncRecipesAndItems == false)
            {
                if (model.UrlName.Contains("recipe"))
                {
                    return false;
                }
            }

            if (synchronizationSetting.SyncShifts == false)
            {
                if (model.UrlName.Contains("shift"))
                {
                    return false;
                }
            }

            if (synchronizationSetting.SyncWorkers == false)
            {
                if (model.UrlName.Contains("worker"))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Queues pending incomes with their items nested. It is skipped entirely when this
        /// instance runs as Server, so those rows keep NeedSync set.
        /// </summary>
        private async Task GetIncomes()
        {
            if (SynchronizationType == SynchronizationType.Server)
            {
                return;
            }

            var entities = await _dbContext.Incomes.Include(x => x.IncomeItems).Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new IncomeDto
            {
                CreatedAt = x.Created,
                Id = x.Id,
                IsDeleted = x.IsDeleted,
                ProviderId = x.ProviderId,
                Title = x.Title,
                WorkerId = x.WorkerId,
                IncomeItems = x.IncomeItems.Select(i => new IncomeItemDto
                {
                    WorkerId = i.WorkerId,
                    Count = i.Count,
                    Id = i.Id,
                    IncomeId = i.IncomeId,
                    IngredientId = i.IngredientId,
                    Price = i.Price
                })
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<Income>(ids)));
        }

        /// <summary>
        /// Queues pending providers, including their balance; it is skipped on Server.
        /// </summary>
        private async Task GetProviders()
        {
            if (SynchronizationType == SynchronizationType.Server)
            {
                return;
            }

            var entities = await _dbContext.Providers.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new ProviderDto
            {
                Balance = x.Balance,
                Id = x.Id,
                IsDeleted = x.IsDeleted,
                Name = x.Name,
                OrganizationName = x.OrganizationName,
                PhoneNumber = x.PhoneNumber
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<Provider>(ids)));
        }

        /// <summary>
        /// Queues pending ingredients; it is skipped on Server.
        /// </summary>
        private async Task GetIngredients()
        {
            if (SynchronizationType == SynchronizationType.Server)
            {
                return;
            }

            var entities = await _dbContext.Ingredients.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new IngredeintDto
            {
                Id = x.Id,
                IngredientType = x.IngredientType,
                Title = x.Title,
                UnitTypeId = x.UnitTypeId
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<Ingredient>(ids)));
        }

        /// <summary>
        /// Queues pending unit types; it is skipped on Server.
        /// </summary>
        private async Task GetUnitTypes()
        {
            if (SynchronizationType == SynchronizationType.Server)
            {
                return;
            }

            var entities = await _dbContext.UnitTypes.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new UnitTypeDto
            {
                Id = x.Id,
                Title = x.Title,
                IsDeleted = x.IsDeleted
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<UnitType>(ids)));
        }

        /// <summary>
        /// Maps pending workers through the synchronous builder method and queues them; it is
        /// skipped on Server.
        /// </summary>
        private async Task GetWorkers()
        {
            if (SynchronizationType == SynchronizationType.Server)
            {
                return;
            }

            var workers = await _dbContext.Workers.Where(x => x.NeedSync).ToListAsync();

            var result = new List<WorkerDto>();

            foreach (var item in workers)
            {
                result.Add(_synchronizationBuilderV2.MapWorker(item));
            }

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(result),
                ids => MakeEntitySended<Worker>(ids)));
        }

        /// <summary>
        /// Queues pending products with price, self price and service-percentage flag; it is
        /// skipped on Server.
        /// </summary>
        private async Task GetProducts()
        {
            if (SynchronizationType == SynchronizationType.Server)
            {
                return;
            }

            var entities = await _dbContext.Products.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new ProductDto
            {
                Id = x.Id,
                InSale = x.InSale,
                IsDeleted = x.IsDeleted,
                Price = x.Price,
                ProductCategoryId = x.ProductCategoryId,
                Title = x.Title,
                UseInServicePercentage = x.UseInServicePercentage,
                SelfPrice = x.SelfPrice
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<Product>(ids)));
        }

        /// <summary>
        /// Queues pending product categories. It runs first in the sequence, so categories reach
        /// the remote side before products.
        /// </summary>
        private async Task GetCategories()
        {
            if (SynchronizationType == SynchronizationType.Server)
            {
                return;
            }

            var entities = await _dbContext.ProductCategories.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new CategoryDto
            {
                Id = x.Id,
                InSale = x.InSale,
                IsDeleted = x.IsDeleted,
                Title = x.Title
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<ProductCategory>(ids)));
        }

        /// <summary>
        /// Queues pending customers. It is not gated on SynchronizationType, so it runs on both
        /// sides.
        /// </summary>
        private async Task GetCustomers()
        {
            var entities = await _dbContext.Customers.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new CustomerDto()
            {
                FIO = x.FIO,
                Id = x.Id,
                IsDeleted = x.IsDeleted,
                PhoneNumber = x.PhoneNumber
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<Customer>(ids)));
        }

        /// <summary>
        /// Coordinates come from the optional Location value; when Location is null, both latitude
        /// and longitude are sent as null.
        /// </summary>
        private async Task GetCustomerAddresses()
        {
            var entities = await _dbContext.CustomerAddresses.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new CustomerAddressDto()
            {
                Address = x.Address,
                CustomerId = x.CustomerId,
                Id = x.Id,
                Latitude = x.Location?.Latitude,
                Longitude = x.Location?.Longitude
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<CustomerAddress>(ids)));
        }

        /// <summary>
        /// Builds one DTO per pending order, combining builder-mapped items, the order's pending
        /// removed items and its payments. OrderItems and OrderPayments are eagerly included so the
        /// mapping does not need further queries.
        /// </summary>
        private async Task GetOrders()
        {
            var orders = await _dbContext.Orders
                .Include(x => x.OrderItems)
                .Include(x => x.OrderPayments)
                .Where(x => x.NeedSync).ToListAsync();

            // Removed items are loaded once for all orders and then filtered in memory per order,
            // instead of being queried once per order.
            var removedOrderItems = await _dbContext.RemovedOrderItems.Where(x => x.NeedSync).ToListAsync();

            var orderDtos = new List<OrderDto>();

            foreach (var order in orders)
            {
                // Deferred filter, enumerated by MapRemovedOrderItems. An order with no removed
                // items yields an empty sequence.
                var removedItems = removedOrderItems.Where(x => x.OrderId == order.Id);

                var mapped = await _synchronizationBuilderV2.MapOrderAndOrderItems(order);

                mapped.RemovedOrderItems = await _synchronizationBuilderV2.MapRemovedOrderItems(removedItems);

                // Payments are mapped directly and sent inside the order DTO. Only order ids are
                // marked as sent for this batch.
                mapped.OrderPayments = order.OrderPayments.Select(x => new OrderPaymentDto()
                {
                    Id = x.Id,
                    OrderId = x.OrderId,
                    PaymentAmount = x.PaymentAmount,
                    PaymentMethod = x.PaymentMethod
                });

                orderDtos.Add(mapped);
            }

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(orderDtos),
                ids => MakeEntitySended<Order>(ids)));
        }

        /// <summary>
        /// Maps pending shifts through the builder. For closed shifts, it also attaches totals
        /// computed from the database before queuing.
        /// </summary>
        private async Task GetShifts()
        {
            var shifts = await _dbContext.Shifts.Where(x => x.NeedSync).ToListAsync();

            var result = new List<ShiftDto>();

            foreach (var shift in shifts)
            {
                var dto = await _synchronizationBuilderV2.MapShift(shift);

                // A Closed value of DateTime.MinValue marks a shift that is still open; open
                // shifts are sent without totals.
                if (shift.Closed != DateTime.MinValue)
                {
                    // The totals are generated per closed shift, one awaited call each, so a batch
                    // with many closed shifts issues that many computations.
                    var shiftOverall = await _dbContext.GenerateShiftOverallResponse(shift.Id, true);

                    dto.Total = shiftOverall.Total;
                    dto.TotalCard = shiftOverall.TotalCard;
                    dto.TotalCash = shiftOverall.TotalCash;
                    dto.TotalIncome = shiftOverall.TotalIncome;
                    dto.TotalOutcome = shiftOverall.TotalOutcome;
                    dto.TotalService = shiftOverall.TotalServicePercentage;
                    dto.TotalCancel = shiftOverall.TotalCancel;
                    // Order counts are flattened into one entry per order type (take-away, table,
                    // delivery and hall), each with its count from the overall response.
                    dto.OrdersCounts = new List<OrdersCount>()
                    {
                        new OrdersCount()
                        {
                            Count = shiftOverall.TakeAwayOrdersCount,
                            OrderType = OrderType.TakeAway
                        },
                        new OrdersCount()
                        {
                            Count = shiftOverall.TableOrdersCount,
                            OrderType = OrderType.Table
                        },
                        new OrdersCount()
                        {
                            Count = shiftOverall.DeliverOrdersCount,
                            OrderType = OrderType.Delivery
                        },
                        new OrdersCount()
                        {
                            Count = shiftOverall.HallOrdersCount,
                            OrderType = OrderType.HallOrder
                        }
                    };
                }

                result.Add(dto);
            }

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(result),
                ids => MakeEntitySended<Shift>(ids)));
        }

        /// <summary>
        /// Maps pending worker shifts through the builder and attaches card, cash, cashback and
        /// change totals, taken from the per-worker-shift overall response, whenever the condition
        /// below holds.
        /// </summary>
        private async Task GetWorkerShifts()
        {
            var shifts = await _dbContext.WorkerShifts.Where(x => x.NeedSync).ToListAsync();

            var result = new List<WorkerShiftDto>();

            foreach (var shift in shifts)
            {
                var dto = await _synchronizationBuilderV2.MapShift(shift);

                if (shift.Closed != DateTime.Now)
                {
                    var shiftOverall = await _dbContext.GenerateWorkerShiftOverallResponse(shift.Id);

                    dto.TotalCard = shiftOverall.TotalCard;
                    dto.TotalCash = shiftOverall.TotalCash;
                    dto.Cashback = shiftOverall.Cashback;
                    dto.TotalChange = shiftOverall.TotalChange;
                }

                result.Add(dto);
            }

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(result),
                ids => MakeEntitySended<WorkerShift>(ids)));
        }

        /// <summary>
        /// Queues pending halls, including their percent. Halls run before tables in the sequence.
        /// </summary>
        private async Task GetHalls()
        {
            var entities = await _dbContext.Halls.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new HallDto()
            {
                Id = x.Id,
                IsDeleted = x.IsDeleted,
                Percent = x.Percent,
                Title = x.Title
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<Hall>(ids)));
        }

        /// <summary>
        /// Queues pending tables; they are marked as sent through the TableModel entity type.
        /// </summary>
        private async Task GetTables()
        {
            var entities = await _dbContext.Tables.Where(x => x.NeedSync).ToListAsync();

            var mapped = entities.Select(x => new TableDto
            {
                HallId = x.HallId,
                Id = x.Id,
                IsDeleted = x.IsDeleted,
                Title = x.Title
            });

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(mapped),
                ids => MakeEntitySended<TableModel>(ids)));
        }

        /// <summary>
        /// Sends the pending removed order items as their own batch, in addition to their nested
        /// copies inside order DTOs.
        /// </summary>
        private async Task GetRemovedOrderItems()
        {
            var items = await _dbContext.RemovedOrderItems.Where(x => x.NeedSync).ToListAsync();

            var removedOrderItems = await _synchronizationBuilderV2.MapRemovedOrderItems(items);

            ListofFunctions.Add(new FunctionPresentation(() => MakeRequest(removedOrderItems),
                ids => MakeEntitySended<RemovedOrderItem>(ids)));
        }

        /// <summary>
        /// Sends a batch one DTO at a time and stops at the first failure. It returns false
        /// together with the ids accepted so far, or true with every id. For RemovedEntityDto the
        /// recorded id is ObjectId, the tracking row's own id, because that is the entity
        /// MakeEntitySended clears.
        /// </summary>
        private async Task<(bool isSuccess, IEnumerable<int> successId)> MakeRequest(
            IEnumerable<IDto> dtos, string httpMethod = "POST")
        {
            var successIds = new List<int>();

            // Enumerating here is what runs any deferred Select mapping built by the Get* methods.
            foreach (var dto in dtos)
            {
                var response = await MakeRequest(dto, httpMethod);

                if (response.IsSuccess == false)
                {
                    return (false, successIds);
                }

                if (dto is RemovedEntityDto removedEntity)
                {
                    successIds.Add(removedEntity.ObjectId);
                }
                else
                {
                    successIds.Add(dto.Id);
                }
            }

            return (true, successIds);
        }

        /// <summary>
        /// Wraps one DTO into a request: a JSON body serialized with Newtonsoft, the given method,
        /// and the DTO's own Url as the fragment. Exceptions are logged with that URL and id, and
        /// SynchronizationResponse.Error is returned instead, so they never reach the send loop.
        /// </summary>
        private async Task<SynchronizationResponse> MakeRequest(
            IDto dto, string httpMethod = "POST")
        {
            try
            {
                var request = new SynchronizationRequest()
                {
                    Body = JsonConvert.SerializeObject(dto),
                    HttpMethod = httpMethod,
                    UrlFragment = dto.Url
                };

                return await _synchronizationBaseApiService.MakeRequest(request);
            }
            catch (Exception e)
            {
                _logger.LogError($"syncronization = {dto.Url}-{dto.Id} {e}");
            }

            return SynchronizationResponse.Error;
        }

        /// <summary>
        /// Clears NeedSync on every tracked entity of type T whose Id is in ids, then saves. It
        /// finds the entities only through the ChangeTracker, so rows that were detached or never
        /// loaded by this context are not affected.
        /// </summary>
        private async Task MakeEntitySended<T>(IEnumerable<int> ids)
            where T : BaseEntity, INeedSync
        {
            var entries = _dbContext.ChangeTracker.Entries<T>().ToList();

            foreach (var item in entries)
            {
                // ids is searched linearly for each tracked entry. With an empty id list, nothing
                // is changed, but the save below still runs.
                if (ids.Any(x => x == item.Entity.Id))
                {
                    item.Entity.NeedSync = false;
                }
            }

            // Saves everything pending on the context, which is only the NeedSync changes as long
            // as nothing else modified tracked entities.
            await _dbContext.SaveChangesAsync();
        }
    }
}
