using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Data.Schedule;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Mapper.V2;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        #region OrderDebtDto

        /// <summary>
        /// Selects up to BATCH_SIZE debts flagged NeedSync. Each local worker id is swapped for its
        /// ArticulId, and customer name and phone are copied from the customer row.
        /// </summary>
        public async Task<IEnumerable<IDto>> GetOrderDebtDtosById(int[] debtId)
        {
            var debts = await _dbContext.OrderDebts
                .AsNoTracking()
                .Include(x => x.Worker)
                .Where(x => x.NeedSync)
                .Take(BATCH_SIZE)
                .ToListAsync();
            // With nothing pending, return before running the lookup queries.
            if (!debts.Any())
                return Enumerable.Empty<OrderDebtDto>();

            var workerIds = debts.Select(x => x.WorkerId).Distinct().ToList();
            var customerIds = debts.Select(x => x.CustomerId).Distinct().ToList();

            //В теории с воркерами не будет никаких проблем
            //В идеальном варианте, нам нужно будет обрабатывать случаи, когда такой продавец не будет найден
            //Но в случае старой реализации синхронизации долга, когда допустим долг произошел в одном каком-то магазине(А)
            //Мы закроем долг в другом магазине(Б), то вy магазина клиент будет удален(так как клиент привязан к магазину)
            //но в случае с воркером, их будет грузить из центральной базы, где они будут.
            //Так что так проблем, с воркерами не должно быть
            var workers = await _dbContext
                .Workers
                .AsNoTracking()
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new {w.Id, w.ArticulId})
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            var customers = await _dbContext.Customers
                .AsNoTracking()
                .Where(x => customerIds.Contains(x.Id))
                .Select(x => new {x.Id, x.PhoneNumber, x.FIO})
                .ToDictionaryAsync(x => x.Id, x => new {x.PhoneNumber, x.FIO});

            // The Select is lazy, so mapping and lookups run each time the caller enumerates the
            // result. The dictionaries above are captured and stay in memory until then.
            return debts.Select(
                item =>
                {
                    var orderDebtDto = item.MapOrderDebt();
                    // A worker that is not found is sent as server id 0, not left out.
                    orderDebtDto.WorkerServerId = workers.GetValueOrDefault(item.WorkerId, 0);

                    // If the customer row is gone, the phone and name stay as MapOrderDebt set
                    // them.
                    if (customers.TryGetValue(item.CustomerId, out var customer))
                    {
                        orderDebtDto.CustomerPhoneNumber = customer.PhoneNumber;
                        orderDebtDto.CustomerName = customer.FIO;
                    }

                    return orderDebtDto;
                });
        }
        
        #endregion
        
        #region IncomeDto

        /// <summary>
        /// Collects up to BATCH_SIZE incomes flagged NeedSync. Their worker, canceling worker,
        /// provider, ingredient and packing ids are turned into ArticulIds.
        /// </summary>
        public async Task<IEnumerable<IDto>> GetIncomeDtoByIds(int[] ids)
        {
            var incomes = await _dbContext.Incomes
                .AsNoTracking()
                .Include(x => x.Warehouse)
                .Include(x => x.Worker)
                .Include(x => x.Provider)
                .Include(x => x.IncomeItems)
                .Where(x => x.NeedSync)
                .Take(BATCH_SIZE)
                .ToListAsync();

            if (!incomes.Any())
                return Enumerable.Empty<IDto>();

            // Id 0 means unset here, so it is left out of the lookups. Both the creating worker
            // and the canceling worker are resolved through one Workers query.
            var workerIds = incomes.Select(i => i.WorkerId)
                .Where(id => id != 0)
                .Concat(incomes.Select(i => i.WorkerCanceledId)
                    .OfType<int>()
                    .Where(id => id != 0))
                .Distinct()
                .ToList();

            var providerIds = incomes.Select(i => i.ProviderId)
                .OfType<int>()
                .Where(id => id != 0)
                .Distinct()
                .ToList();

            var ingredientIds = incomes.SelectMany(i => i.IncomeItems)
                .Select(ii => ii.IngredientId)
                .Where(id => id != 0)
                .Distinct()
                .ToList();

            var packingIds = incomes.SelectMany(i => i.IncomeItems)
                .Select(ii => ii.IngredientPackingId)
                .OfType<int>()
                .Where(id => id != 0)
                .Distinct()
                .ToList();

            var providers = await _dbContext
                .Providers
                .AsNoTracking()
                .Where(p => providerIds.Contains(p.Id))
                .Select(p => new
                {
                    p.Id,
                    p.ArticulId
                })
                .ToDictionaryAsync(p => p.Id, p => p.ArticulId);

            var workers = await _dbContext
                .Workers
                .AsNoTracking()
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new { w.Id, w.ArticulId })
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            var ingredients = await _dbContext
                .Ingredients
                .AsNoTracking()
                .Where(i => ingredientIds.Contains(i.Id))
                .Select(i => new { i.Id, i.ArticulId })
                .ToDictionaryAsync(i => i.Id, i => i.ArticulId);

            var packings = await _dbContext
                .IngredientPackings
                .AsNoTracking()
                .Where(p => packingIds.Contains(p.Id))
                .Select(p => new { p.Id, p.ArticulId })
                .ToDictionaryAsync(p => p.Id, p => p.ArticulId);

            return incomes.Select(
                income =>
                {
                    var incomeDto = income.MapIncome();
                    // A missing provider, or one not found, becomes null rather than 0.
                    incomeDto.ProviderServerId = income.ProviderId.HasValue && providers.TryGetValue(income.ProviderId.Value, out var prov) ? prov : (int?)null;
                    incomeDto.WorkerServerId = workers.GetValueOrDefault(income.WorkerId, 0);
                    incomeDto.CanceledWorkerServerId = income.WorkerCanceledId.HasValue && workers.TryGetValue(income.WorkerCanceledId.Value, out var cancelId) ? cancelId : (int?)null;

                    // After MapIncome, IngredientServerId and PackingServerId still hold local
                    // ids. This loop overwrites them in place with server ids.
                    foreach (var item in incomeDto.IncomeItems)
                    {
                        // An unknown ingredient becomes 0, while an unknown packing becomes null,
                        // as on the next line.
                        item.IngredientServerId = ingredients.GetValueOrDefault(item.IngredientServerId, 0);
                        item.PackingServerId = item.PackingServerId.HasValue && packings.TryGetValue(item.PackingServerId.Value, out var pack) ? pack : (int?)null;
                    }
                    return incomeDto;
                });
        }

        #endregion

        #region InventoryDto

        /// <summary>
        /// Collects up to BATCH_SIZE inventory write-offs flagged NeedSync. Worker ids and item
        /// ingredient ids are replaced with ArticulIds.
        /// </summary>
        public async Task<IEnumerable<IDto>> GetInventoryDtoByIds(int[] ids)
        {
            var items = await _dbContext.InventoryWriteoffs
                .AsNoTracking()
                .Include(x => x.Warehouse)
                .Include(x => x.Items)
                .Where(x => x.NeedSync)
                .Take(BATCH_SIZE)
                .ToListAsync();
            if (!items.Any())
                return Enumerable.Empty<InventoryDto>();

            // The canceling worker is optional. Zero ids are dropped just as for incomes.
            var workerIds = items.Select(x => x.WorkerId)
                .Where(id => id != 0)
                .Concat(items.Select(x => x.CanceledWorkerId).OfType<int>().Where(id => id != 0))
                .Distinct()
                .ToList();
            var ingredientIds = items.SelectMany(x => x.Items).Select(x => x.IngredientId).Distinct().ToList();

            var workers = await _dbContext.Workers
                .AsNoTracking()
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new { w.Id, w.ArticulId })
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            var ingredients = await _dbContext.Ingredients
                .AsNoTracking()
                .Where(i => ingredientIds.Contains(i.Id))
                .Select(i => new { i.Id, i.ArticulId })
                .ToDictionaryAsync(i => i.Id, i => i.ArticulId);

            return items.Select(
                item =>
                {
                    var inventoryDto = item.MapInventory();
                    inventoryDto.WorkerServerId = workers.GetValueOrDefault(item.WorkerId, 0);
                    inventoryDto.CanceledWorkerServerId = item.CanceledWorkerId.HasValue && workers.TryGetValue(item.CanceledWorkerId.Value, out var cancelId) ? cancelId : (int?)null;

                    // Each item's IngredientServerId holds the local id until this loop swaps it.
                    // Items not found get 0.
                    foreach (var inventoryItemDto in inventoryDto.Items)
                        inventoryItemDto.IngredientServerId = ingredients.GetValueOrDefault(inventoryItemDto.IngredientServerId, 0);

                    return inventoryDto;
                });
        }

        #endregion

        #region IngredientWriteoffDto

        /// <summary>
        /// In online mode the DTO carries server ids (ArticulId). Otherwise it keeps local ids, so
        /// the same lookups feed both modes.
        /// </summary>
        public async Task<IEnumerable<IDto>> GetIngredientWriteoffDtoByIds(int[] ids)
        {
            // Read once per call, so every DTO in this batch uses the same mode.
            var isOnline = IsOnline();
            var ingredientWriteoffs = await _dbContext.IngredientWriteoffs
                .AsNoTracking()
                .Include(x => x.Warehouse)
                .Where(x => x.NeedSync)
                .Take(BATCH_SIZE)
                .ToListAsync();
            
            if (!ingredientWriteoffs.Any())
                return Enumerable.Empty<IngredientWriteoffDto>();

            var workerIds = ingredientWriteoffs
                .Select(i => i.WorkerId)
                .Concat(ingredientWriteoffs
                    .Select(i => i.WorkerCanceledId)
                    .OfType<int>())
                .Distinct()
                .ToList();

            var ingredientIds = ingredientWriteoffs
                .Select(i => i.IngredientId)
                .Distinct()
                .ToList();

            var workers = await _dbContext.Workers
                .AsNoTracking()
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new {w.Id, w.ArticulId})
                .ToDictionaryAsync(w => w.Id, w => new {w.ArticulId, w.Id});

            // IgnoreQueryFilters lets ingredients hidden by global filters still resolve. A
            // write-off can point at such an ingredient.
            var ingredients = await _dbContext.Ingredients
                .AsNoTracking()
                .IgnoreQueryFilters()
                .Where(i => ingredientIds.Contains(i.Id))
                .Select(i => new {i.Id, i.ArticulId})
                .ToDictionaryAsync(i => i.Id, i => new {i.Id, i.ArticulId});

            return ingredientWriteoffs.Select(
                item =>
                {
                    var dto = item.MapIngredientWriteoff();
                    ingredients.TryGetValue(item.IngredientId, out var targetIngredient);
                    workers.TryGetValue(item.WorkerId, out var targetWorker);
                    // A null canceling id looks up key 0. The result is used only when
                    // WorkerCanceledId is set (see below).
                    workers.TryGetValue(item.WorkerCanceledId.GetValueOrDefault(), out var targetCancelledWorker);

                    dto.IngredientId = isOnline ? targetIngredient.ArticulId : targetIngredient.Id;
                    // A worker that cannot be found is sent as 0 in either mode.
                    dto.WorkerId = isOnline ? targetWorker?.ArticulId ?? 0 : targetWorker?.Id ?? 0;

                    // WorkerCanceledId is left as mapped when the write-off was never canceled.
                    if (item.WorkerCanceledId != null)
                        dto.WorkerCanceledId = isOnline ? targetCancelledWorker?.ArticulId : targetCancelledWorker?.Id;

                    return dto;
                });
        }

        #endregion

#if false // another version (couriers, restaurant tables, cash-flow shifts, material usages of another program); AddReturnOrders, AddTables, AddHallLayouts, AddWorkerShifts serve these entities
        #region Sync OrderReturns

        /// <summary>
        /// Unlike the NeedSync queries above, this selects returns by the given ids, capped at
        /// BATCH_SIZE.
        /// </summary>
        public async Task<IEnumerable<IDto>> GetOrderReturnsDtoByIds(int[] ids)
        {
            var cachedOrderReturns = await _dbContext.OrderReturns
                .AsNoTracking()
                .Include(o => o.OrderReturnLines)
                .Include(o => o.OrderReturnIngredientLines)
                .Where(o => ids.Contains(o.Id))
                .Take(BATCH_SIZE)
                .ToListAsync();

            if (!cachedOrderReturns.Any())
                return Enumerable.Empty<OrderReturnDto>();

            // The creator and the canceler share one lookup. Null canceler ids are dropped.
            var workerIds = cachedOrderReturns
                .SelectMany(o => new int?[] { o.CanceledById, o.CreatedById })
                .Where(id => id.HasValue)
                .Select(id => id.Value)
                .Distinct()
                .ToList();

            var orderIds = cachedOrderReturns.Select(t => t.OrderId).Distinct().ToList();

            var productIds = cachedOrderReturns
                .SelectMany(t => t.OrderReturnLines)
                .Select(t => t.ProductId)
                .Distinct()
                .ToList();

            var ingredientIds = cachedOrderReturns
                .SelectMany(t => t.OrderReturnIngredientLines)
                .Select(t => t.IngredientWarehouse.IngredientId)
                .Distinct()
                .ToList();

            var workers = await _dbContext.Workers
                .AsNoTracking()
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new
                {
                    id = w.Id,
                    articulId = w.ArticulId
                })
                .ToDictionaryAsync(k => k.id, v => v.articulId);

            var orders = await _dbContext.Orders
                .AsNoTracking()
                .Where(x => orderIds.Contains(x.Id))
                .Select(x => new
                {
                    x.Id,
                    x.ArticulId
                })
                .ToDictionaryAsync(k => k.Id, v => v.ArticulId);

            var products = await _dbContext.Products
                .AsNoTracking()
                .Where(p => productIds.Contains(p.Id))
                .Select(p => new
                {
                    p.Id,
                    p.ArticulId
                })
                .ToDictionaryAsync(k => k.Id, v => v.ArticulId);

            var ingredients = await _dbContext.Ingredients
                .AsNoTracking()
                .Where(i => ingredientIds.Contains(i.Id))
                .Select(p => new
                {
                    p.Id,
                    p.ArticulId
                })
                .ToDictionaryAsync(k => k.Id, v => v.ArticulId);

            return cachedOrderReturns
                .Select(i =>
                {
                    var dto = i.MapOrderReturn();
                    // An unknown creator or order maps to 0. The canceler is resolved only when
                    // present and otherwise stays null.
                    dto.CreatedByServerId = workers.GetValueOrDefault(dto.CreatedById, 0);
                    dto.CanceledByServerId = dto.CanceledById.HasValue ? workers.GetValueOrDefaultN(dto.CanceledById.Value) : null;
                    dto.OrderServerId = orders.GetValueOrDefault(dto.OrderId, 0);

                    // Line product ids and ingredient ids still hold local values from the mapper.
                    // They are replaced with ArticulIds, with 0 when not found.
                    foreach (var orderReturnLine in dto.OrderReturnLines)
                        orderReturnLine.ProductServerId = products.GetValueOrDefault(orderReturnLine.ProductServerId, 0);
                    foreach (var orderReturnIngredientLine in dto.OrderReturnIngredientLines)
                        orderReturnIngredientLine.IngredientWarehouse.IngredientServerId = ingredients.GetValueOrDefault(orderReturnIngredientLine.IngredientWarehouse.IngredientServerId,0);
                     return dto;
                });
        }

        #endregion

        #region Sync Couriers

        /// <summary>
        /// Couriers are mapped as stored. No id translation happens here.
        /// </summary>
        public IEnumerable<IDto> GetCourierDtos(int[] ids)
        {
            var couriers = _dbContext.Couriers
                .AsNoTracking()
                .Where(p => ids.Contains(p.Id))
                .Take(BATCH_SIZE)
                .ToList();

            return couriers.Select(x => x.MapCourier());
        }

        #endregion

        public Task<IEnumerable<IDto>> GetTableDtosById(int[] tableId)
        {
            // The query is deferred; it runs once for Any and again when the caller enumerates it.
            // GroupBy/First keeps one row per table id, and mapping happens in memory after
            // AsEnumerable.
            var tables = _dbContext.RestaurantTables
                .AsNoTracking()
                .Include(x => x.Zone)
                .Include(x => x.RestaurantHallItems)
                    .ThenInclude(x => x.HallLayoutElement)
                .Where(x => tableId.Contains(x.Id))
                .GroupBy(x => x.Id)
                .Select(x => x.First())
                .Take(BATCH_SIZE)
                .AsEnumerable()
                .Select(x => x.MapTable());

            if (!tables.Any())
                return Task.FromResult(Enumerable.Empty<TableDto>() as IEnumerable<IDto>);

            return Task.FromResult<IEnumerable<IDto>>(tables);
        }

        #region HallLayoutElements

        /// <summary>
        /// Hall layout elements are mapped without id translation. Like tables, the query is
        /// deferred and runs on each enumeration.
        /// </summary>
        public Task<IEnumerable<IDto>> GetHallLayoutElementsDtosById(int[] hallLayoutElemetnsId)
        {
            var hallLayoutElements = _dbContext.HallLayoutElements
                .AsNoTracking()
                .Where(x => hallLayoutElemetnsId.Contains(x.Id))
                .Take(BATCH_SIZE)
                .AsEnumerable()
                .Select(x => x.MapHallLayoutElement());

            if (!hallLayoutElements.Any())
                return Task.FromResult(Enumerable.Empty<HallLayoutDto>() as IEnumerable<IDto>);

            return Task.FromResult<IEnumerable<IDto>>(hallLayoutElements);

        }

        #endregion

        #region WorkerShifts

        /// <summary>
        /// Shifts are taken by the given ids. Worker, account and category ids become ArticulIds,
        /// while prepayments, returns and posting employees are sent by SyncId.
        /// </summary>
        public async Task<IEnumerable<IDto>> GetWorkerShiftsDtosById(int[] workerShiftsIdList)
        {
            var workerShifts = await _dbContext.WorkerShifts
                .AsNoTracking()
                .Where(shift => workerShiftsIdList.Contains(shift.Id))
                .Take(BATCH_SIZE)
                .ToListAsync();

            var workerShiftsSyncs = workerShifts
                .ToDictionary(key => key.Id, val =>  val.LastChange);
            
            var workerIds = workerShifts
                .Select(x => x.WorkerId)
                .Distinct()
                .ToList();
            
            // Receipt and departure accounts share one lookup. The same dictionary also resolves
            // cash-flow accounts below.
            var accountIds = workerShifts
                .SelectMany(x => new[] { x.ReceiptAccountId, x.DepartureAccountId })
                .Distinct()
                .ToList();

            // Keyed by shift id. The posting and end-posting employees are optional and become
            // null SyncIds when absent.
            var postedEmployees = await _dbContext.WorkerShifts
                .Select(shift => new { shift, shift.PostedEmployee, shift.EndPostingEmployee })
                .Distinct()
                .Where(x => x.shift != null)
                .Where(x => workerShiftsIdList.Contains(x.shift.Id))
                .Take(BATCH_SIZE)
                .ToDictionaryAsync(key => key.shift.Id, val => new
                {
                    postEmployeeSyncId = val.PostedEmployee != null ? (Guid?) val.PostedEmployee.SyncId : null,
                    endPostEmployeeSyncId = val.EndPostingEmployee != null ? (Guid?) val.EndPostingEmployee.SyncId : null
                });

            // IgnoreQueryFilters keeps shifts of workers that global filters would hide from
            // losing their server id.
            var workers = await _dbContext.Workers
                .AsNoTracking()
                .Where(w => workerIds.Contains(w.Id))
                .IgnoreQueryFilters()
                .Select(w => new {w.Id, w.ArticulId})
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            var accounts = await _dbContext.Accounts
                .AsNoTracking()
                .Where(a => accountIds.Contains(a.Id))
                .Select(a => new {a.Id, a.ArticulId})
                .ToDictionaryAsync(a => a.Id, a => a.ArticulId);

            // Category ids come from the cash flows of shifts in the database. Nulls are filtered
            // out before the cast.
            var categoryIds = await _dbContext.WorkerShifts
                .SelectMany(ws => ws.CashFlows)
                .Where(cf => cf.CategoryCashFlowId != null)
                .Select(x => (int) x.CategoryCashFlowId!)
                .Distinct()
                .ToListAsync();

            var categories = await _dbContext.CategoryCashFlows
                .AsNoTracking()
                .Where(c => categoryIds.Contains(c.Id))
                .Select(c => new {c.Id, c.ArticulId})
                .ToDictionaryAsync(c => c.Id, c => c.ArticulId);

            var prePaymentsId = workerShifts
                .SelectMany(x => x.CashFlows)
                .Where(x => x.PrepaymentId != null)
                .Select(x => x.PrepaymentId)
                .Distinct()
                .ToArray();

            // Filters are ignored so that a prepayment or return hidden by a global filter still
            // yields its SyncId.
            var prepayments = await _dbContext.Prepayments
                .IgnoreQueryFilters()
                .Where(x => prePaymentsId.Contains(x.Id))
                .ToDictionaryAsync(k => k.Id, v => v.SyncId);

            var orderReturnsId = workerShifts
                .SelectMany(x => x.CashFlows)
                .Where(x => x.OrderReturnId != null)
                .Select(x => x.OrderReturnId)
                .Distinct()
                .ToArray();

            var orderReturns = await _dbContext.OrderReturns
                .IgnoreQueryFilters()
                .Where(x => orderReturnsId.Contains(x.Id))
                .ToDictionaryAsync(k => k.Id, v => v.SyncId);

            return workerShifts.Select(x =>
            {
                var dto = x.MapWorkerShift();
                // The mapper leaves local ids in the ServerId fields. Workers and accounts not
                // found become 0.
                dto.WorkerServerId = workers.GetValueOrDefault(dto.WorkerServerId, 0);
                dto.DepartureAccountServerId = accounts.GetValueOrDefault(dto.DepartureAccountServerId, 0);
                dto.ReceiptAccountServerId = accounts.GetValueOrDefault(dto.ReceiptAccountServerId, 0);

                // Shifts missing from postedEmployees get null for both employee SyncIds.
                dto.PostedEmployeeSyncId = postedEmployees.ContainsKey(x.Id)
                    ? postedEmployees[x.Id].postEmployeeSyncId
                    : null;
                dto.EndPostingEmployeeSyncId = postedEmployees.ContainsKey(x.Id)
                    ? postedEmployees[x.Id].endPostEmployeeSyncId
                    : null;

                foreach (var cashFlowDto in dto.CashFlows)
                {
                    cashFlowDto.AccountServerId = accounts.GetValueOrDefault(cashFlowDto.AccountServerId, 0);
                    // Category, prepayment and return references stay null when unset or not
                    // found. Only the account falls back to 0.
                    cashFlowDto.CategoryCashFlowServerId =
                        cashFlowDto.CategoryCashFlowServerId != null &&
                        categories.TryGetValue((int) cashFlowDto.CategoryCashFlowServerId, out var val)
                            ? val
                            : (int?) null;
                    cashFlowDto.PrepaymentSyncId =
                        cashFlowDto.PrepaymentServerId != null && prepayments.ContainsKey((int) cashFlowDto.PrepaymentServerId)
                            ? prepayments[(int) cashFlowDto.PrepaymentServerId]
                            : null;
                    cashFlowDto.OrderReturnSyncId =
                        cashFlowDto.OrderReturnServerId != null && orderReturns.ContainsKey((int)cashFlowDto.OrderReturnServerId)
                            ? orderReturns[(int)cashFlowDto.OrderReturnServerId]
                            : null;
                }

                return dto;
            });
        }

        #endregion

        #region Material

        /// <summary>
        /// Selects material usages by the given ids, capped at BATCH_SIZE. The worker and line
        /// product ids are swapped for ArticulIds.
        /// </summary>
        public async Task<IEnumerable<IDto>> GetMaterialsDtosById(int[] materialIdList)
        {
            var materials = await _dbContext.IngredientMaterialUsages
                .AsNoTracking()
                .Where(m => materialIdList.Contains(m.Id))
                .Take(BATCH_SIZE)
                .ToListAsync();

            // Duplicate worker ids are harmless here because the list only feeds a Contains
            // filter.
            var workerIds = materials.Select(m => m.WorkerId).ToList();
            var productIds = materials
                .SelectMany(m => m.MaterialLines)
                .Select(l => l.ProductId)
                .Where(id => id != null)
                .Distinct()
                .ToList();
            
            var workers = await _dbContext.Workers
                .AsNoTracking()
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new {w.Id, w.ArticulId})
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            var products = await _dbContext.Products
                .AsNoTracking()
                .Where(p => productIds.Contains(p.Id))
                .Select(p => new {p.Id, p.ArticulId})
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            var mappedDtos = materials.Select(m =>
            {
                var dto = m.MapIngredientWriteoff();

                dto.WorkerServerId = workers.GetValueOrDefault(dto.WorkerServerId, 0);
                // Lines without a product are skipped. A product that is not found becomes null,
                // not 0.
                foreach (var line in dto.MaterialLines.Where(l => l.ProductServerId != null))
                {
                    line.ProductServerId = products.TryGetValue((int)line.ProductServerId!, out var prodId) 
                        ? prodId
                        : null;
                }
                    

                return dto;
            });

            return mappedDtos;
        }

        #endregion
#endif
    }
}
