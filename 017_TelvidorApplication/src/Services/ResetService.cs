/*
 * Resets order numbering by setting RestoredForOrderNumber on the newest order, by highest Id, of
 * one order type or of every type, saving that flag and then calling the order number provider's
 * LoadInitial. The save always comes before the reload. Stop-list clearing is passed straight to
 * the stop-list service.
 */
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using TelviDor.Domain.Entities;

namespace Telvidor.Application.Services
{
    internal class ResetService : IResetService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IOrderNumberProvider _orderNumberProvider;
        private readonly IStopListService _stopListService;
        public ResetService(TelviDorDbContext dbContext, IOrderNumberProvider orderNumberProvider, IStopListService stopListService)
        {
            _dbContext = dbContext;
            _orderNumberProvider = orderNumberProvider;
            _stopListService = stopListService;
        }

        public async Task ResetOrderNumberGeneratorByOrderType(OrderType orderType)
        {
            // Read without tracking, so the entity is not yet known to the context when the flag
            // is changed.
            var order = await _dbContext.Orders
                .AsNoTracking()
                .OrderByDescending(x => x.Id)
                .FirstOrDefaultAsync(x => x.OrderType == orderType);

            if (order != null)
            {
                order.RestoredForOrderNumber = true;
                // Entry attaches the untracked order and marks only this property as modified, so
                // SaveChanges updates just that column.
                _dbContext.Entry(order).Property(x => x.RestoredForOrderNumber).IsModified = true;
                await _dbContext.SaveChangesAsync();
            }

            // Runs even when no order of this type exists, unlike the reset for all types.
            await _orderNumberProvider.LoadInitial();
        }

        public async Task ResetAllOrderNumberGenerators()
        {

            // Joins each order to its type's highest Id, giving one tracked order per type, e.g.
            // types A and B give two rows.
            var lastOrders = await (from o in _dbContext.Orders
                                    join m in (from t in _dbContext.Orders
                                               group t by t.OrderType into g
                                               select new { OrderType = g.Key, MaxId = g.Max(x => x.Id) }
                        ) on new { o.OrderType, o.Id } equals new { m.OrderType, Id = m.MaxId }
                                    select o)
                    .ToListAsync();

            foreach (var order in lastOrders)
            {
                order.RestoredForOrderNumber = true;
            }

            // With no orders at all, nothing is saved and LoadInitial is not called.
            if (lastOrders.Any())
            {
                await _dbContext.SaveChangesAsync();
                await _orderNumberProvider.LoadInitial();
            }
        }

        public async Task ClearStopList()
        {
            await _stopListService.ClearStopList();
        }
    }
}
