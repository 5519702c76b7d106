/*
 * Computes a shift's cancel total by summing two database queries: items of canceled orders, and
 * items removed from orders. Both run through the shared _dbContext.
 */
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class ShiftQueryService : IShiftQueryService
    {
        private async Task<decimal> GetTotalCancelAmount(int shiftId)
        {
            // Each line is Price × Count rounded to 4 places before summing. For example, 2.5 × 3
            // gives 7.5.
            decimal canceledTotal = await _dbContext.Orders
                .Where(x => x.WorkerShiftId == shiftId)
                .Where(x => x.IsCanceled)
                .SelectMany(f => f.OrderItems)
                .SumAsync(x => Math.Round(x.Price * x.Count, 4));

            // Removed items are matched by their order's shift and are counted whether or not that
            // order is canceled.
            decimal removedTotal = await _dbContext.RemovedOrderItems
                .Where(x => x.Order.WorkerShiftId == shiftId)
                .SumAsync(x => Math.Round(x.Price * x.Count, 4));

            return canceledTotal + removedTotal;
        }
    }
}
