/*
 * Fills a shift DTO's money totals with separate database queries filtered on the shift's id: one
 * grouped aggregate over paid orders, then sums of debts, paid debts, paid prepayments and service
 * percentage, all written back onto the passed DTO.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    using TelviDor.Shared.DTO;
    using Telvidor.Application.Extensions;

    public partial class ShiftQueryService : IShiftQueryService
    {
        public async Task PopulateDebtsPayments(WorkerShiftDto workerShiftDto)
        {
            // Grouping on a constant puts all the shift's paid orders into one group, so three
            // aggregates come from one query. With no matching orders there is no group, and the
            // result is null.
            var totalStats = await _dbContext.Orders    
                .OnlyPayed()
                .Where(x => x.WorkerShiftId == workerShiftDto.Id)
                .GroupBy(x => 1)
                .Select(g => new
                {
                    DeliveryPrice = g.Where(x => x.DeliveryPriceIncluded).Sum(x => x.DeliverPrice),
                    TotalOrdersCount = g.Count(),
                    TotalBonus = g.Sum(x => x.LoyaltyDiscount),
                })
                .FirstOrDefaultAsync();
            
            workerShiftDto.DebtAmount = await _dbContext.OrderDebts
                .Where(t => t.Order.WorkerShiftId == workerShiftDto.Id)
                .SumAsync(t => t.Amount);            
            
            workerShiftDto.PayedDebt = await _dbContext.PayedOrderDebts
                .Where(x => x.WorkerShiftId == workerShiftDto.Id)
                .SumAsync(t => t.Amount);

            workerShiftDto.TotalPrePayment = await _dbContext.PrePayments
                .Where(x => x.WorkerShiftId == workerShiftDto.Id)
                .OnlyPayed()
                .SumAsync(t => t.PaymentAmount);

            // Each eligible item from a non-canceled order adds its total times its order's
            // percentage over 100, rounded to four places per item. For example, 250 at 10 adds
            // 25.0000.
            workerShiftDto.ServicePercentage = await _dbContext.OrderItems
                .Where(x => x.Order.WorkerShiftId == workerShiftDto.Id)
                .Where(x => !x.Order.IsCanceled)
                .Where(z => z.UseInServicePercentage)
                .SumAsync(z => Math.Round((z.Total * z.Order.ServicePercentage) / 100, 4));
            
            // A null result means there were no paid orders, so these fall back to zero.
            workerShiftDto.DeliveryPrice = totalStats?.DeliveryPrice ?? decimal.Zero;
            workerShiftDto.TotalOrdersCount = totalStats?.TotalOrdersCount ?? 0;
            workerShiftDto.TotalBonus = totalStats?.TotalBonus ?? decimal.Zero;
        }
    }
}
