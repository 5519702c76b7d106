/*
 * Reserves stock against active stop-list rows. It first returns quantities from removed stock
 * items, then subtracts the requested quantities and reports products whose remainder would go
 * below zero. The rows are read with a row lock, changed in memory through the tracked entities,
 * and saved only when nothing goes negative or the caller allows saving anyway. After a save, the
 * updated remainders may also be queued as an outbox notification.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Common.Options;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;

namespace Telvidor.Application.Services
{
    public class WarehouseStockService : IWarehouseStockService
    {
        private readonly IOptions<StopListOption> _options;
        private readonly IStopListOutboxService _stopListOutboxService;
        private readonly TelviDorDbContext _dbContext;
        private readonly IStopListSettingService _stopListSettingService;

        public WarehouseStockService(IOptions<StopListOption> options,
            IStopListOutboxService stopListOutboxService,
            TelviDorDbContext dbContext,
            IStopListSettingService stopListSettingService)
        {
            _options = options;
            _stopListSettingService = stopListSettingService;
            _stopListOutboxService = stopListOutboxService;
            _dbContext = dbContext;
        }

        /// <summary>
        /// Nothing is touched when no ApplicationSetting row has UseStopList set; the call then
        /// succeeds at once. Products without an active stop-list row are not limited.
        /// </summary>
        public async Task<ReserveResult> ReserveProductsAsync(
            IEnumerable<StockModel> stockModels, IEnumerable<StockModel> removedStocks, bool saveIfOutStock
        )
        {
            var useStopList = await _dbContext.ApplicationSetting
                .AnyAsync(t => t.UseStopList);
            if (!useStopList)
            {
                return new ReserveResult { Success = true };

            }
            // Идентификаторы удалённых продуктов
            var idsRemoved = removedStocks.Select(x => x.ProductId);

            // Идентификаторы всех продуктов
            var productIds = stockModels.Select(x => x.ProductId)
                .Concat(idsRemoved)
                .Distinct()
                .ToList();

            // Остатки с БД
            var remainders = await _dbContext.ProductsStopList
                .FromSqlRaw(@"
                SELECT * FROM ""ProductsStopList""
                WHERE ""ProductId"" = ANY({0}) AND ""IsActive"" = TRUE
                FOR UPDATE", productIds.ToArray())
                .ToDictionaryAsync(x => x.ProductId);

            // Остатки для возврата в результате
            var remaindersToReturn = new Dictionary<int, decimal>();

            // Возвращаем стоп-лист
            foreach (var stock in removedStocks)
            {
                if (!remaindersToReturn.ContainsKey(stock.ProductId))
                {
                    remaindersToReturn[stock.ProductId] = 0;
                }

                // A removed product without an active stop-list row keeps 0 in remaindersToReturn.
                if (remainders.TryGetValue(stock.ProductId, out var remainder))
                {
                    remainder.Remainder += stock.Quantity;
                    remaindersToReturn[stock.ProductId] += stock.Quantity;
                }
            }

            // Добавляем оставшиеся
            foreach (var item in remainders)
            {
                if (!remaindersToReturn.ContainsKey(item.Key))
                {
                    remaindersToReturn[item.Key] = 0;
                }

                // This overwrites the sum built above with the row's remainder after returns but
                // before deduction, which is the figure reported for shortages.
                remaindersToReturn[item.Key] = item.Value.Remainder;
            }

            // Списываем ингредиенты
            foreach (var stock in stockModels)
            {
                // Requested quantities are subtracted only after all returns, so a product being
                // swapped can reuse its own freed quantity. For example, remainder 5, returned 2
                // and requested 10 gives 7, then -3.
                if (remainders.TryGetValue(stock.ProductId, out var remainder))
                {
                    remainder.Remainder -= stock.Quantity;
                }
            }

            var negative = remainders
                .Where(x => x.Value.Remainder < 0)
                .ToList();

            // Если сохранение при наличии отрицательных остатков
            // Или отрицательных остатков, нет
            if (!negative.Any() || saveIfOutStock)
            {
                // With saveIfOutStock set, negative remainders are persisted too. Otherwise
                // nothing is written, and the in-memory changes stay on the tracked entities.
                await _dbContext.SaveChangesAsync();

                // Если параметр для отправки уведомления о стоп листе включен
                if ((await _stopListSettingService.GetAsync()).NotifyWebEvnovik)
                {
                    // Every locked row is sent, not only the changed or negative ones.
                    await _stopListOutboxService.AddOutboxStopList(remainders.Select(t => t.Value));
                }
            }

            // Если в нет проблем с остатками
            if (!negative.Any())
            {
                return new ReserveResult { Success = true };
            }

            // Если есть не хватка ингридиентов
            // Получаем имена ингрединтов
            var productTitles = await _dbContext.Products
                .Where(p => negative.Select(n => n.Key).Contains(p.Id))
                .ToDictionaryAsync(p => p.Id, p => p.Title);

            // A negative product with no matching Products row is left out of the result. Each
            // kept product reports its pre-deduction remainder rounded to three decimals, 7 in the
            // example above.
            var ct = negative
                .Where(n => productTitles.ContainsKey(n.Key))
                .Select(n => new OutStockProduct(n.Key, productTitles[n.Key], Math.Round(remaindersToReturn[n.Key], 3)))
                .ToList();

            return new ReserveResult { OutStockProducts = ct };
        }
    }
}
