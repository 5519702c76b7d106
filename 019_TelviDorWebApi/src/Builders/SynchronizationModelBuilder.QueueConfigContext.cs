/*
 * Builds the DTOs sent for synchronization from local entities. Local row ids are replaced with
 * server ids read from the main database context, and with sync GUIDs read from the queue-config
 * context. Most builders follow the same steps: collect the distinct ids from the input, load each
 * lookup into a dictionary, then project every item. On the main context, each query is awaited
 * before the next one starts. Several methods return a deferred Select, so the projection runs
 * each time the result is enumerated, reading only the dictionaries it captured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Data.Schedule;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.Synchronization.Api.Models.V2.Context;
using TelviDor.WebApi.Mapper.V2;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        #region Fields
        /// <summary>
        /// Main context, read for workers, accounts, payment categories, products, ingredients and
        /// ingredient warehouses.
        /// </summary>
        private readonly DbContextBase _dbContext;
        /// <summary>
        /// Queue-config context, read for server-id-to-sync-GUID maps, warehouses and worker table
        /// links.
        /// </summary>
        private readonly QueueConfigDbContext _syncDbContext;
        #endregion

        #region Constructors
        public SynchronizationModelBuilder(DbContextBase dbContext, QueueConfigDbContext syncDbContext)
        {
            _dbContext = dbContext;
            _syncDbContext = syncDbContext;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Every worker, account, category and shift reference becomes a server id or a sync GUID.
        /// A missing reference becomes null, except the category, which becomes 0.
        /// </summary>
        public async Task<IEnumerable<IDto>> BuildAccountTransaction(IEnumerable<AccountTransaction> items)
        {
            // Three nullable worker columns are flattened, and Distinct keeps each id once. For
            // example, WorkerId 5, WorkerUpdatedId 5 and CanceledWorkerId null give [5].
            var workerIds = items.SelectMany(p => new[] { p.WorkerId, p.WorkerUpdatedId, p.CanceledWorkerId }).Where(p => p != null).Distinct().ToList();
            var categoryIds = items.Select(p => p.PaymentTransactionCategoryItemId).Where(p => p != null).Distinct().ToList();
            var accountIds = items.SelectMany(p => new[] { p.AccountId, p.ToAccountId }).Where(p => p != null).Distinct().ToList();
            // Transaction model ids are split by model type, because prepayments and order returns
            // are resolved against different sync tables.
            var prepaymentsIds = items.Where(p => p.TransactionModelType == TransactionModelType.PrePayment).Select(p => p.TransactionModelId).Distinct().ToList();
            var orderReturnsIds = items.Where(p => p.TransactionModelType == TransactionModelType.OrderReturned).Select(p => p.TransactionModelId).Distinct().ToList();
            var workerShiftsIds = items.SelectMany(p => new[] { p.WorkerShiftId, p.FromWorkerShiftId }).Where(p => p != null).Distinct().ToList();

            var workersTask = _dbContext.Workers.Where(p => workerIds.Contains(p.Id)).Select(p => new { p.Id, p.ServerId }).ToDictionaryAsync(p => p.Id, p => p.ServerId);
            await workersTask;
            var accountsTask = _dbContext.Accounts.Where(p => accountIds.Contains(p.Id)).Select(p => new { p.Id, p.ServerId }).ToDictionaryAsync(p => p.Id, p => p.ServerId);
            await accountsTask;
            var categoriesTask = _dbContext.PaymentTransactionCategories.Where(p => categoryIds.Contains(p.Id)).Select(p => new { p.Id, p.ServerId }).ToDictionaryAsync(p => p.Id, p => p.ServerId);
            // This is a synchronous query on the other context, so it can run while the categories
            // query on _dbContext is still pending. An empty id list skips the query and gives an
            // empty map.
            var workerShiftsSyncs = workerShiftsIds.Count > 0
                ? _syncDbContext.WorkerShifts.Where(x => workerShiftsIds.Contains(x.WorkerShiftServerId.Value)).Select(item => new { item.WorkerShiftServerId, item.WorkerShiftSyncId }).ToDictionary(item => item.WorkerShiftServerId.Value, item => item.WorkerShiftSyncId)
                : new Dictionary<int, Guid?>();
            var prepayments = prepaymentsIds.Count > 0
                ? _syncDbContext.Prepayments.Where(x => prepaymentsIds.Contains(x.PrepaymentServerId.Value)).Select(item => new { item.PrepaymentServerId, item.PrepaymentSyncId }).ToDictionary(item => item.PrepaymentServerId.Value, item => item.PrepaymentSyncId)
                : new Dictionary<int, Guid?>();

            // OrderReturnServerId is not nullable, so this map holds plain Guid values, unlike the
            // Guid? maps above.
            var orderReturns = orderReturnsIds.Count > 0
                ? _syncDbContext.OrderReturns.Where(x => orderReturnsIds.Contains(x.OrderReturnServerId)).Select(item => new { item.OrderReturnServerId, item.OrderReturnSyncId }).ToDictionary(item => item.OrderReturnServerId, item => item.OrderReturnSyncId)
                : new Dictionary<int, Guid>();

            // The three EF queries run one after another above, since the context allows one
            // operation at a time. The awaits here only unwrap results that are already complete.
            await Task.WhenAll(workersTask, accountsTask, categoriesTask);
            var workers = await workersTask;
            var accounts = await accountsTask;
            var categories = await categoriesTask;

            return items
                .Select(item =>
                {
                    var dto = item.MapAccountTransaction();
                    // Either a null local id or a worker absent from the lookup yields a null
                    // server id.
                    dto.WorkerId = item.WorkerId != null && workers.TryGetValue(item.WorkerId.Value, out var _workerId) ? _workerId : null;
                    dto.WorkerUpdatedId = item.WorkerUpdatedId != null && workers.TryGetValue(item.WorkerUpdatedId.Value, out var _workerUpdateId) ? _workerUpdateId : null;
                    dto.CanceledWorkerId = item.CanceledWorkerId != null && workers.TryGetValue(item.CanceledWorkerId.Value, out var _canceledWorkerId) ? _canceledWorkerId : null;
                    dto.AccountId = item.AccountId != null && accounts.TryGetValue(item.AccountId.Value, out var _accId) ? _accId : null;
                    dto.ToAccountId = item.ToAccountId != null && accounts.TryGetValue(item.ToAccountId.Value, out var _toAccId) ? _toAccId : null;
                    // A category that is not found maps to 0, not null.
                    dto.PaymentTransactionCategoryItemId = categories.TryGetValue(item.PaymentTransactionCategoryItemId, out var paymentId) ? paymentId : 0;
                    // A null shift id is looked up under key 0, so it yields null unless some sync
                    // row has server id 0.
                    dto.WorkerShiftSyncId = workerShiftsSyncs.TryGetValue(item.WorkerShiftId ?? 0, out var workerShiftSyncId) ? workerShiftSyncId : null;
                    dto.FromWorkerShiftSyncId = workerShiftsSyncs.TryGetValue(item.FromWorkerShiftId ?? 0, out var fromWorkerShiftSyncId) ? fromWorkerShiftSyncId : null;
                    // Only PrePayment and OrderReturned types carry a sync id. For example, an
                    // OrderReturned row with model id 12 gets the GUID stored for server id 12, or
                    // null if none is stored. Every other type gets null.
                    dto.TransactionModelSyncId = item.TransactionModelType switch
                    {
                        TransactionModelType.PrePayment => prepayments.TryGetValue(item.TransactionModelId ?? 0, out var prePaymentSyncId) ? prePaymentSyncId : null,
                        TransactionModelType.OrderReturned => orderReturns.TryGetValue(item.TransactionModelId ?? 0, out var orderReturnId) ? (Guid?)orderReturnId : null,
                        _ => null
                    };
                    return dto;
                });
        }

        /// <summary>
        /// Works like the transaction builder, plus the sync GUID of the parent account
        /// transaction, read from the queue-config context.
        /// </summary>
        public async Task<IEnumerable<IDto>> BuildAccountTransactionHistory(IEnumerable<AccountTransactionHistory> items)
        {
            var workerIds = items.SelectMany(p => new[] { p.WorkerId, p.WorkerUpdatedId }).Where(p => p != null).Distinct().ToList();
            // Unlike the other id lists, this one has no null filter.
            var categoryIds = items.Select(p => p.PaymentTransactionCategoryItemId).Distinct().ToList();
            var accountIds = items.Select(p => p.AccountId).Where(p => p != null).Distinct().ToList();
            var transactionIds = items.Select(p => p.AccountTransactionId).Where(p => p != null).Distinct().ToList();

            var workersTask = _dbContext.Workers.Where(p => workerIds.Contains(p.Id)).Select(p => new { p.Id, p.ServerId }).ToDictionaryAsync(p => p.Id, p => p.ServerId);
            await workersTask;
            var categoriesTask = _dbContext.PaymentTransactionCategories.Where(p => categoryIds.Contains(p.Id)).Select(p => new { p.Id, p.ServerId }).ToDictionaryAsync(p => p.Id, p => p.ServerId);
            await categoriesTask;
            var accountsTask = _dbContext.Accounts.Where(p => accountIds.Contains(p.Id)).Select(p => new { p.Id, p.ServerId }).ToDictionaryAsync(p => p.Id, p => p.ServerId);
            // Each AccountTransactionId is matched against AccountTransactionServerId in the sync
            // table to find its sync GUID.
            var transactions = transactionIds.Count > 0
                ? _syncDbContext.AccountTransactions.Where(x => transactionIds.Contains(x.AccountTransactionServerId.Value)).Select(item => new { item.AccountTransactionServerId, item.AccountTransactionSyncId }).ToDictionary(item => item.AccountTransactionServerId.Value, item => item.AccountTransactionSyncId)
                : new Dictionary<int, Guid?>();

            await Task.WhenAll(workersTask, categoriesTask, accountsTask);
            var workers = await workersTask;
            var categories = await categoriesTask;
            var accounts = await accountsTask;

            return items
                .Select(item =>
                {
                    var dto = item.MapAccountTransactionHistory();
                    dto.WorkerServerId = item.WorkerId != null && workers.TryGetValue(item.WorkerId.Value, out var _workerId) ? _workerId : null;
                    dto.WorkerUpdatedServerId = item.WorkerUpdatedId != null && workers.TryGetValue(item.WorkerUpdatedId.Value, out var _workerUpdatedId) ? _workerUpdatedId : null;
                    // A category that is not found maps to 0.
                    dto.PaymentTransactionCategoryItemServerId = categories.TryGetValue(item.PaymentTransactionCategoryItemId, out var categoryId) ? categoryId : 0;
                    // A null account stays null, but an account id that is not in the lookup
                    // becomes 0. For example, AccountId 9 with no loaded row gives 0, where the
                    // transaction builder would give null.
                    dto.AccountId = item.AccountId != null ? (accounts.TryGetValue(item.AccountId.Value, out var _accId) ? _accId : 0) : (int?)null;
                    // A null or unmatched transaction id leaves the sync id null.
                    dto.AccountTransactionSyncId = item.AccountTransactionId != null && transactions.TryGetValue(item.AccountTransactionId.Value, out var transactionSyncId) ? transactionSyncId : null;
                    return dto;
                });
        }

        /// <summary>
        /// Returns the pre-order item DTOs together with the prepayment DTOs in one sequence. Every
        /// item needs PreOrder, PreOrderItems, TableOption, PaymentMethod and each item's Product
        /// loaded, because all of them are dereferenced.
        /// </summary>
        public async Task<IEnumerable<IDto>> BuildPrePayment(IEnumerable<PrePayment> items)
        {
            // Item worker ids are cast to int? so they can be concatenated with the nullable
            // prepayment worker columns. The whole list then shares one null filter and one
            // Distinct.
            var workerIds = items.SelectMany(p => new[] { p.WorkerId, p.CanceledWorkerId }).Concat(items.SelectMany(p => p.PreOrder.PreOrderItems.Select(i => (int?)i.WorkerId))).Where(p => p != null).Distinct().ToList();
            var tablesIdList = items.Select(p => p.PreOrder.TableOption.TableCompanyId).Distinct();

            var workersIdList = await _dbContext.Workers.Where(p => workerIds.Contains(p.Id)).Select(p => new { p.Id, p.ServerId })
                .ToDictionaryAsync(p => p.Id, p => p.ServerId);

            // Keyed by TableCompanyId, so ToDictionaryAsync throws if two rows share a table
            // company.
            var tablesIdList2 = await _syncDbContext.WorkerTableCompanies
                .Where(p => tablesIdList.Contains(p.TableCompanyId)).Select(p => new { p.WorkerSyncId, p.TableCompanyId })
                .ToDictionaryAsync(p => p.TableCompanyId, p => p.WorkerSyncId);

            // ToList builds the prepayment DTOs once. An unknown WorkerId becomes 0.
            // CanceledWorkerId stays null when absent and becomes 0 when it has no match.
            var prepaymentsPage = items.Select(f => new PrePaymentDto()
            {
                CanceledWorkerShiftId = f.CanceledWorkerShiftId,
                CreatedAt = f.CreatedAt,
                PaymentMethodGuidId = f.PaymentMethod.GuidId,
                Id = f.Id,
                PaymentAmount = f.PaymentAmount,
                PreOrderId = f.PreOrderId,
                State = (int)f.State,
                WorkerShiftId = f.WorkerShiftId,
                CanceledAt = f.CanceledAt,
                WorkerId = workersIdList.TryGetValue(f.WorkerId, out var v1) ? v1 : 0,
                CanceledWorkerId = f.CanceledWorkerId.HasValue ? (workersIdList.TryGetValue(f.CanceledWorkerId.Value, out var v2) ? v2 : 0) : (int?)null,
                SyncId = f.SyncId
            }).ToList();

            // The pre-order items come first, and the prepayments follow after the item DTOs. The
            // indexer throws KeyNotFoundException if an item's worker was not among the
            // workers loaded above.
            return items.SelectMany(p => p.PreOrder.PreOrderItems.Select(f => new PreOrderItemDto()
                {
                    Total = f.Total,
                    Count = f.Count,
                    CreatedAt = f.CreatedAt,
                    GroupNumber = f.GroupNumber,
                    Id = f.Id,
                    PreOrderId = f.PreOrderId,
                    Price = f.Price,
                    ProductId = f.Product.ArticulId,
                    UseInServicePercentage = f.UseInServicePercentage,
                    WorkerId = workersIdList[f.WorkerId]
                }))
                .Union<IDto>(prepaymentsPage, new HashDtoEqualityComparer<IDto>());
        }

        /// <summary>
        /// Each return's order worker, products, ingredients and warehouses are resolved with
        /// dictionary indexers, so any missing key throws KeyNotFoundException when the result is
        /// enumerated. Lines and IngredientLines stay deferred inside each DTO.
        /// </summary>
        public async Task<IEnumerable<IDto>> BuildOrderReturn(IEnumerable<OrderReturn> items)
        {
            var ordersIdList = items.Select(p => p.Order.ServerId).Distinct().ToArray();
            var workersId = items.Select(p => p.Order.WorkerId).Distinct().ToArray();
            var productsIdList = items.SelectMany(p => p.Lines).Select(p => p.Product.ArticulId).ToArray();
            var ingredientsIdList = items.SelectMany(p => p.IngredientLines).Select(p => p.IngredientWarehouse.Ingredient.ArticulId).Distinct().ToArray();

            // There is no Select before ToDictionaryAsync, so whole Worker rows are loaded and
            // only ServerId is kept, as int?.
            var workersIdListTask = _dbContext.Workers.Where(p => workersId.Contains(p.Id)).ToDictionaryAsync(p => p.Id, p => (int?)p.ServerId);
            await workersIdListTask;
            var productsIdListTask = _dbContext.Products.Where(p => productsIdList.Contains(p.ArticulId)).Select(p => new { p.ArticulId, p.Id }).ToDictionaryAsync(p => p.ArticulId, p => p.Id);
            await productsIdListTask;
            // Loads the whole Warehouses table, keyed by WarehouseGuidId, because both line kinds
            // index into it by warehouse id.
            var warehouses = await _syncDbContext.Warehouses.ToDictionaryAsync(p => p.WarehouseGuidId, p => p.WarehouseServerId);
            var ingredients = await _dbContext.Ingredients.Where(p => ingredientsIdList.Contains(p.ArticulId)).Select(p => new { p.ArticulId, p.Id }).ToDictionaryAsync(p => p.ArticulId, p => p.Id);

            // The task already completed above, so WhenAll only rejoins it.
            await Task.WhenAll(workersIdListTask);

            var workersIdList = await workersIdListTask;
            var productsIdList2 = await productsIdListTask;

            // UserId is the server id of the order's worker. OrderId is taken from the order's
            // ServerId as stored.
            return items.Select(p => new OrderReturnDto
            {
                Id = p.Id,
                ReturnDate = p.ReturnedDate,
                OrderId = p.Order.ServerId,
                UserId = workersIdList[p.Order.WorkerId],
                ReturnReasonId = p.ReturnReasonId,
                Lines = p.Lines.Select(t => new OrderReturnLineDto
                {
                    Amount = t.Amount,
                    Price = t.Price,
                    ProductId = productsIdList2[t.Product.ArticulId],
                    Quantity = t.Quantity,
                    SyncId = t.SyncId,
                    WarehouseId = t.WarehouseId == null ? null : warehouses[t.WarehouseId.Value]
                }),
                IngredientLines = p.IngredientLines.Select(t => new OrderReturnIngredientLineDto
                {
                    SelfPrice = t.SelfPrice,
                    SyncId = t.SyncId,
                    TotalConsumeCount = t.TotalConsumeCount,
                    IngredientId = ingredients[t.IngredientWarehouse.Ingredient.ArticulId],
                    WarehouseId = warehouses[t.IngredientWarehouse.WarehouseId.Value]
                })
            });
        }

        /// <summary>
        /// Only rows flagged NeedSync are read. The projection runs in the database, and the
        /// ingredient and warehouse are sent as their ArticulId values, not local ids.
        /// </summary>
        public async Task<IEnumerable<IDto>> BuildIngredientWarehouses()
        {
            return await _dbContext.IngredientWarehouses
                .Where(x => x.NeedSync)
                .Select(x => new IngredientWarehouseDto
                {
                    Count = x.Count,
                    CreatedAt = x.Created,
                    Id = x.Id,
                    IngredientId = x.Ingredient.ArticulId,
                    LastUpdatedAt = x.LastUpdated,
                    WarehouseId = x.Warehouse.ArticulId
                })
                .ToListAsync();
        }

        /// <summary>
        /// Runs synchronously, and Task.FromResult satisfies the async interface. Each DTO copies
        /// only BusinessDayId, and the Select stays deferred.
        /// </summary>
        public Task<IEnumerable<IDto>> BuilDayShiftDtoList(IEnumerable<DayShift> dayShifts)
        {
            return Task.FromResult(dayShifts.Select(x => new DayShiftDto
            {
                BusinessDayId = x.BusinessDayId

            }).AsEnumerable<IDto>());
        }
        #endregion
    }
}
