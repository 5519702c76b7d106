using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Data.Schedule;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using OrderItem = TelviDor.Domain.Entities.OrderItem;

namespace Telvidor.Application.Extensions
{
    public static partial class DbContextExtensions
    {
        public static Task<bool> AnyVCRConfigured(this TelviDorDbContext dbContext)
        {
            return dbContext.VCRSettings.AnyAsync(t => t.IsActive);
        }
        public static async Task<GetOrderServiceDto> GetOrderServiceItem(this TelviDorDbContext dbContext, int orderId)
        {
            // Takes the first service item for the order with no ordering. Canceled items are not
            // excluded, and the method returns null when there is none.
            return await dbContext.OrderServiceItems.Where(t => t.OrderId == orderId).Select(service =>
                new GetOrderServiceDto
                {
                    Id = service.Id,
                    IsStarted = service.IsStarted,
                    ServiceId = service.ServiceId,
                    TimeLimit = service.TimeLimit,
                    MinimumDuration = service.MinimumDuration,
                    ServiceTitle = service.Service.Title,
                    IsCanceled = service.IsCanceled,
                    UseServicePercengate = service.UseServicePercentage,
                    ServicePercentage = service.Order.ServicePercentage,
                    StartedAt = service.CreatedAt,
                    Intervals = service.Intervals.Select(interval => new GetOrderServiceItemIntervalDto
                    {
                        Price = interval.Price,
                        CompletedAt = interval.CompletedAt,
                        Id = interval.Id,
                        StartedAt = interval.StartedAt,
                        TariffId = interval.TariffId,
                        Mofication = interval.TariffModificationId == null ? null :
                            new GetOrderServiceItemIntervalMofication()
                            {
                                Price = interval.ModificationPrice,
                                Id = interval.TariffModificationId.Value,
                                TariffId = interval.TariffId
                            }
                    })
                }).FirstOrDefaultAsync();
        }

#if false // another version (schedule services and time-span schedules of another program); DbContextExtensions.WorkerBonusAndRateSchedule.cs holds GetRateSchedule
        public static async Task<IRateSchedule> GetRateSchedule(this TelviDorDbContext dbContext, int serviceId)
        {
            var schedule = await dbContext.ScheduleServices.Where(service => service.ServicesId == serviceId)
                .Select(service => service.RateSchedule.Rates.Select(rate => new { rate.RateSchedule, rate.Time }))
                .FirstOrDefaultAsync();
            // Returns null when the service has no schedule link. If the link exists but has no
            // rates, an empty schedule is built instead.
            if (schedule == null) return null;
            // Each rate becomes a (Time, unit) pair. The unit is 60 for SixtySecond schedules and
            // 1 otherwise, taken from each rate's own schedule.
            IRateSchedule rateSchedule = new TimeSpanSchedule(schedule.Select(s => (s.Time, s.RateSchedule.RateScheduleType == RateScheduleType.SixtySecond ? 60 : 1)));
            return rateSchedule;
        }
#endif

        public static async Task<bool> DoOrderServiceItemUseServicePercent(this TelviDorDbContext dbContext, int orderId)
        {
            // Canceled service items do not count toward the service percentage.
            return await dbContext.OrderServiceItems.AsNoTracking().AnyAsync(t => t.OrderId == orderId && t.UseServicePercentage && !t.IsCanceled);
        }

        public static async Task<IngredientWarehouse> GetOrCreateIngredientWarehouse(this TelviDorDbContext dbContext, int ingredientId, int warehouseId)
        {
            // Tracked query, so the returned entity can be changed and saved by the caller.
            var iredientWarehouse = await dbContext.IngredientWarehouses.FirstOrDefaultAsync(x => x.IngredientId == ingredientId && x.WarehouseId == warehouseId);
            if (iredientWarehouse == null)
            {
                iredientWarehouse = new IngredientWarehouse()
                {
                    IngredientId = ingredientId,
                    Created = DateTime.Now,
                    LastUpdated = DateTime.Now,
                    WarehouseId = warehouseId
                };
                // Only added to the context. The caller must call SaveChanges, and the stock
                // fields start at their defaults.
                dbContext.Add(iredientWarehouse);
            }

            return iredientWarehouse;
        }


        /*
         * Selects all items if _condition_ is false
         */
        public static IQueryable<T> WhereIf<T>(this IQueryable<T> queryable, bool condition, Expression<Func<T, bool>> predicate)
        {
            return !condition ? queryable : queryable.Where(predicate);
        }
        public static Task<bool> IsOrderBlockedByQuavono(this TelviDorDbContext dbContext, int orderId)
        {
            // Only Registered or Confiremd external payment states block the order. A missing
            // order gives false.
            return dbContext.Orders.AnyAsync(t => t.Id == orderId && (t.ExternalPaymentStatus == ExternalPaymentStatus.Registered || t.ExternalPaymentStatus == ExternalPaymentStatus.Confiremd));
        }

        public static async Task<decimal> GetCustomerTotalDebtAmount(this TelviDorDbContext dbContext, int customerId)
        {
            // Two separate round trips run with no transaction, so a payment written between them
            // can skew the result.
            var debt = await dbContext.OrderDebts.Where(x => x.CustomerId == customerId).SumAsync(x => x.Amount);
            var payedDebt = await dbContext.PayedOrderDebts.Where(x => x.OrderDebt.CustomerId == customerId)
                .SumAsync(x => x.Amount);

            // Outstanding debt is issued minus paid. It can go negative when more is paid than
            // issued, and it is 0 for a customer with no records.
            return debt - payedDebt;
        }

        public static async Task<int?> GetTerminalIdByToken(this TelviDorDbContext dbContext, string token)
        {
            // FirstOrDefaultAsync on a nullable int projection yields null when no terminal
            // matches.
            var terminalId = await dbContext.Terminals.Where(t => t.Token == token).Select(t => (int?)t.Id)
                .FirstOrDefaultAsync();

            return terminalId;
        }
        public static async Task FillNewSelfPrice(this TelviDorDbContext dbContext, IEnumerable<OrderItem> orderItems)
        {
            // Distinct product ids become the IN filter of the snapshot query. orderItems is
            // enumerated again below, so it should be a materialized collection.
            var productCountShifts = orderItems.Select(f => f.ProductId).Distinct();
            // Only open snapshots (ToDate null) with a product are read. The dictionary is keyed
            // by product id, so two open snapshots for one product make ToDictionaryAsync throw.
            var recipesListDict = await dbContext.RecipeSnapshoots.Where(x=>x.ToDate == null).Where(x=>x.ProductId.HasValue).Where(x => productCountShifts.Contains(x.ProductId.Value)).Select(x => new { RecipeSnapshotId = x.Id, x.ProductId, x.Product.SelfPrice }).ToDictionaryAsync(f => f.ProductId.Value, f => new RecipeSnapshotIdAndSelfPrice {SelfPrice = f.SelfPrice, Id = f.RecipeSnapshotId});
            foreach (var order in orderItems)
            {
                // Lines whose product has no open snapshot keep their current SelfPrice and
                // RecipeSnapshootId.
                if (recipesListDict.TryGetValue(order.ProductId, out var recipe))
                {
                    order.SelfPrice = recipe.SelfPrice;
                    order.RecipeSnapshootId = recipe.Id;
                }
            }
        }

        public static async Task RecalculateCombo(this DbContextBase dbContext, IEnumerable<int> comboItems)
        {
            // The ids go as one integer[] parameter; an empty sequence still calls the function.
            await dbContext.Database.ExecuteSqlRawAsync("select \"RecalculateCombo\"({0});", comboItems.ToArray());
        }

        public static async Task RecalculateComboByMainProductsId(this DbContextBase dbContext, IEnumerable<int> productsId)
        {
            await dbContext.Database.ExecuteSqlRawAsync("select \"RecalculateComboByMainProductId\"({0});", productsId.ToArray());
        }
    }
}
