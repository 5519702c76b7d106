/*
 * Builds V2 synchronization DTOs for worker shifts flagged NeedSync, handling at most BATCH_SIZE
 * of them per call. The worker ids on each shift are replaced with the workers' ArticulId values,
 * which one query loads for the whole batch. Shifts with a real closing time also get overall
 * data, built from the overall report, the detailed shift data and per-category order totals. Open
 * shifts are sent without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Application.Contract.HardwareServices;
using TelviDor.Application.Contract.ReportFileBuilders;
using TelviDor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Synchronization.Api.Contracts.Models.V1;
using TelviDor.WebApi.Mapper.V2;
using Microsoft.EntityFrameworkCore;
using Quartz;
using IDto = TelviDor.Synchronization.Api.Contracts.Models.V2.IDto;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        public async Task<IEnumerable<IDto>> Build()
        {
                var telegramsettings = await _dbContext.TelegramSettings.FirstOrDefaultAsync();
                var workerShifts = await _dbContext.WorkerShifts
                    .Where(x => x.NeedSync)
                    .Take(BATCH_SIZE)
                    .ToListAsync();

                // Gathers both the opening and the closing worker of every shift, dropping null
                // closers, so a single query can resolve all of them.
                var workersId = workerShifts.SelectMany(t => new[] { t.WorkerClosedId, t.WorkerId }).Where(t => t != null).Select(t => (int)t).Distinct().ToArray();

                var workers = await _dbContext.Workers
                    .Where(t => workersId.Contains(t.Id))
                    .Select(t=> new { t.Id, t.ArticulId })
                    .ToDictionaryAsync(t=>t.Id,t=>t.ArticulId);

                var dtos = new List<Synchronization.Api.Contracts.Models.V2.WorkerShiftDto>();
                foreach (var shift in workerShifts)
                {
                    var dtoShift = shift.MapShift();
                    // The indexer throws KeyNotFoundException if the shift's worker was not
                    // loaded, so every shift in the batch must reference an existing worker.
                    dtoShift.WorkerId = workers[shift.WorkerId];
                    dtoShift.WorkerClosedId =
                        workers.TryGetValue(shift.WorkerClosedId ?? 0, out var workerClosedId) ? workerClosedId : (int?)null;
                    // Both null and DateTime.MinValue count as not closed.
                    if (dtoShift?.ClosedAt is not null && dtoShift?.ClosedAt != default(DateTime))
                    {
                        var shiftOverallQuery =
                            new ReportOverallQuery { ShiftId = shift.Id, Strategy = ReportOverallQuery.ShiftStratey };
                        var reportOverall = await _reportService.GenerateOverallReport(shiftOverallQuery);
                        // Order item totals are summed per category, so two items of one category
                        // with totals 10 and 5 give a single entry of 15.
                        var categories = await _dbContext.OrderItems
                            .Where(t => t.Order.WorkerShiftId == (int?) shift.Id)
                            .Select(t => new {t.Product.ProductCategory.Title, t.Product.ProductCategoryId, t.Total})
                            .GroupBy(t => new { t.ProductCategoryId, t.Title })
                            .Select(t =>
                                new Synchronization.Api.Contracts.Models.V2.TitleAndValue<decimal>(
                                    t.Key.Title, t.Sum(f=>f.Total)))
                            .ToListAsync();
                        var resultShift = await _shiftService.GetDetailedWorkerShiftData(shift.Id, false);
                        // If the detailed data call fails, the shift is still added, only without
                        // overall data and categories.
                        if (resultShift.IsSuccess)
                        {
                            dtoShift.WorkerShiftOverallData = this.ToOverallData(resultShift.Value, reportOverall);
                            dtoShift.WorkerShiftOverallData.Categories = categories;
                        }
                    }

                    dtos.Add(dtoShift);
                }

                return dtos;
        }
    }
}
