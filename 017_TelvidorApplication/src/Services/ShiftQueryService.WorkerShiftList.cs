/*
 * Returns one page of worker shifts created within an inclusive date range, along with figures
 * that cover the whole range. A shared shift query feeds a projection that adds each shift's count
 * of closed, non-canceled orders and a combined card, cash and cashless total. After the page
 * loads, correlation transactions are fetched for those shift ids only, and a flag is set in
 * memory. The item count, grand total and the negative and positive difference sums come from the
 * unpaged queries.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class ShiftQueryService: IShiftQueryService
    {
        /// <summary>
        /// currentPage is 1-based: with pageSize 20, page 1 skips 0 rows and page 3 skips 40.
        /// </summary>
        public async Task<PaginationWorkerShiftObject<GetWorkerShiftDto>> GetWorkerShifts(DateTime fromDate, DateTime toDate, int currentPage, int pageSize)
        {
            
            var query = _dbContext.WorkerShifts.Where(x => x.Created >= fromDate && x.Created <= toDate);
            // An order counts only if its Closed value differs from DateTime.MinValue and it is
            // not canceled.
            var orderQuery = _dbContext.Orders
                .Where(x => x.Closed != DateTime.MinValue)
                .Where(x => !x.IsCanceled);
            
            var findQuery = query
                .Select(x => new GetWorkerShiftDto
                {
                    ClosedAt = x.Closed,
                    CreatedAt = x.Created,
                    Id = x.Id,
                    TerminalCode = x.TerminalId.HasValue? x.Terminal.DisplayShortName: null,
                    TerminalId = x.TerminalId,
                    WorkerCreatedId = x.WorkerId,
                    WorkerCreatedName = x.Worker.Name,
                    TotalOrdersCount = orderQuery.Count(f => f.WorkerShiftId == x.Id),
                    Difference = x.Difference,
                    ShiftDifferenceType = x.ShiftDifferenceType,
                    Total = x.TotalCard + x.TotalCash + x.TotalCashless,
                    IsMigrated = x.IsMigrated,
                    WorkerClosedId = x.WorkerClosedId,
                    WorkerClosedName = x.WorkerClosedId.HasValue?x.WorkerClosed.Name : null
                });
            // Sorting newest first before Skip and Take gives every page a defined order.
            var shifts = await findQuery
                .OrderByDescending(x => x.CreatedAt)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();
            var shiftsIdList = shifts.Select(t => t.Id);
            // Selects non-disabled transactions of either correlation type whose source shift is
            // on the loaded page. Ids may repeat, and the Any check below handles that.
            var correlationList = await _dbContext.AccountTransactions.Where(t=>(int)t.State != (int)TransactionState.Disabled && ((int)t.TransactionType == (int)TransactionType.CorrelationNegativeDiff || (int)t.TransactionType == (int)TransactionType.CorrelationPositiveDiff))
                .Where(t => t.FromWorkerShiftId.HasValue && shiftsIdList.Contains(t.FromWorkerShiftId.Value))
                .Select(t => t.FromWorkerShiftId.Value)
                .ToListAsync();
            foreach (var item in shifts)
            {
                item.HasCorrelations = correlationList.Any(id => id == item.Id);
            }
            // This sum covers every shift in the date range, not just the current page.
            var total = await findQuery
                .SumAsync(f => f.Total);
            var dto = new PaginationWorkerShiftObject<GetWorkerShiftDto>
            {
                ItemsCount = await findQuery.
                                    CountAsync(),
                Items = shifts,
                Total = total,
                NegativeDiff = await query
                    .Where(t=>t.ShiftDifferenceType == ShiftDifferenceType.Negative)
                    .SumAsync(t=>t.Difference),
                PositiveDiff = await query
                    .Where(t => t.ShiftDifferenceType == ShiftDifferenceType.Positive)
                    .SumAsync(t => t.Difference)
            };

            return dto;

        }
        }
}
