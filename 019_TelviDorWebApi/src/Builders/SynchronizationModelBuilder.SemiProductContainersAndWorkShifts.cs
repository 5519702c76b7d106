/*
 * Builds synchronization DTO batches for two entity sets: semi-product creation containers and
 * worker shifts. Each method reads at most BATCH_SIZE rows flagged NeedSync. It loads the related
 * workers or ingredients in one dictionary query. It then maps every reference to ArticulId when
 * IsOnline() is true, and to the local Id otherwise. Shift mapping also builds a working-hours
 * text and calls the ShiftOverall report twice per shift through _webApiClient.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.Synchronization.Api.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Builders;

public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
{
    public async Task<IEnumerable<IDto>> GetSemiProductCreationContainers()
    {
        var isOnline = IsOnline();

        // The full tree is loaded eagerly (container, both warehouses, items and their nested
        // items), so the mapping loop below runs without further queries.
        var con = await _dbContext.SemiProductCreationContainers
            .Include(x => x.FromWarehouse)
            .Include(x => x.ToWarehouse)
            .Include(x => x.SemiProductCreationItems)
            .ThenInclude(x => x.SemiProductCreationItems)
            .Where(x => x.NeedSync).Take(BATCH_SIZE)
            .ToListAsync();

        // Returning early skips the worker and ingredient queries when nothing needs syncing.
        if (con.Any() == false) return Enumerable.Empty<SemiProductCreationContainerDto>();

        // Creator, canceler and acceptor ids from every container are merged into one distinct
        // list, so one query loads all workers instead of one query per container.
        var workerIds = con
            .SelectMany(c => new int?[] { c.WorkerId, c.WorkerCanceledId, c.AcceptedWorkerId })
            .Where(id => id != null)
            .Select(id => id.Value).Distinct().ToList();

        // Both item levels are flattened here, because top-level items and their nested items each
        // carry an IngredientId that must be resolved.
        var ingredientsIds = con
            .SelectMany(c => c.SemiProductCreationItems)
            .SelectMany(s => new[] { s.IngredientId }.Concat(s.SemiProductCreationItems.Select(i => i.IngredientId)))
            .Distinct().ToList();

        var workers = await _dbContext.Workers
            .Where(w => workerIds.Contains(w.Id))
            .Select(w => new { w.Id, w.ArticulId })
            .ToDictionaryAsync(w => w.Id);

        // IgnoreQueryFilters lets ingredients hidden by global query filters still resolve to an
        // ArticulId for already recorded items.
        var ingredients = await _dbContext.Ingredients.AsNoTracking().IgnoreQueryFilters()
            .Where(i => ingredientsIds.Contains(i.Id))
            .Select(i => new { i.Id, i.ArticulId })
            .ToDictionaryAsync(i => i.Id);

        var result = new List<SemiProductCreationContainerDto>();

        foreach (var c in con)
        {
            workers.TryGetValue(c.WorkerId, out var creator);
            // A null id becomes key 0. When no worker with that key was loaded, TryGetValue leaves
            // the variable null and the DTO field below stays null.
            workers.TryGetValue(c.WorkerCanceledId ?? 0, out var canceler);
            workers.TryGetValue(c.AcceptedWorkerId ?? 0, out var acceptor);

            // Worker and ingredient ids switch between ArticulId and Id by isOnline, while
            // warehouse ids always use ArticulId. A missing creator or ingredient yields 0 rather
            // than null.
            var semiProduct = new SemiProductCreationContainerDto
            {
                AcceptedAt = c.AcceptedAt,
                CreatedAt = c.CreatedAt,
                Status = (int)c.Status,
                Id = c.Id,
                CanceledAt = c.CanceledAt,
                AcceptedWorkerId = isOnline ? acceptor?.ArticulId : acceptor?.Id,
                WorkerCanceledId = isOnline ? canceler?.ArticulId : canceler?.Id,
                CreatedWorkerId = isOnline ? creator?.ArticulId ?? 0 : creator?.Id ?? 0,
                SemiProductCreations = new List<SemiProductCreationDto>(),
                ArticulId = c.ArticulId,
                FromWarehouseId = c.FromWarehouse.ArticulId,
                ToWarehouseId = c.ToWarehouse.ArticulId
            };

            foreach (var s in c.SemiProductCreationItems)
            {
                ingredients.TryGetValue(s.IngredientId, out var ingredient);
                var semiProductCreation = new SemiProductCreationDto
                {
                    Id = s.Id,
                    Count = s.ContainerQuantity,
                    PortionYield = s.PortionYield,
                    IngredientId = isOnline ? ingredient?.ArticulId ?? 0 : ingredient?.Id ?? 0,
                    Items = new List<SemiProductCreationItemDto>(),
                    ArticulId = s.ArticulId,
                    SelfPrice = s.SelfPrice,
                };

                foreach (var i in s.SemiProductCreationItems)
                {
                    ingredients.TryGetValue(i.IngredientId, out var subIngredient);
                    semiProductCreation.Items.Add(new SemiProductCreationItemDto
                    {
                        Id = i.Id,
                        IngredientId = isOnline ? subIngredient?.ArticulId ?? 0 : subIngredient?.Id ?? 0,
                        RecipeCount = i.RecipeCount,
                        TotalCount = i.TotalCount,
                        ArticulId = i.ArticulId,
                        SelfPrice = i.SelfPrice,
                    });
                }

                semiProduct.SemiProductCreations.Add(semiProductCreation);
            }

            result.Add(semiProduct);
        }

        return result;
    }

    /// <summary>
    /// Returns non-removed shifts flagged NeedSync, each with its work days newest first, a
    /// working-hours text and report-derived titles.
    /// </summary>
    public async Task<IEnumerable<IDto>> GetWorkerShifts()
    {
        var isOnline = IsOnline();

        // Both settings are read once per call. They supply default times of day when a shift's
        // start or end operation has no Date.
        var shiftStartInterval = await _evnovik
            .GetTelegramSetting(TelegramSettingCode.ShiftStart);
        var shiftEndInterval = await _evnovik
            .GetTelegramSetting(TelegramSettingCode.ShiftEnd);
            
        var dbWorksShifts = await _dbContext.WorkerShifts
            .Include(ws => ws.WorkShifts).AsNoTracking()
            .Include(ws => ws.ShiftStart).AsNoTracking()
            .Include(ws => ws.ShiftEnd).AsNoTracking()
            .Where(w => !w.IsRemoved && w.NeedSync).Take(BATCH_SIZE).ToListAsync();
            
        // The WorkerId list is taken from the already loaded shifts, so only their workers are
        // fetched.
        var workers = await _dbContext.Workers
            .Where(i => dbWorksShifts.Select(w => w.WorkerId).Contains(i.Id))
            .Select(w => new {w.Id, w.ArticulId})
            .ToDictionaryAsync(i => i.Id, i => i.ArticulId);
            
        var worksShifts = new List<WorkerShiftDto>();
        foreach (var ws in dbWorksShifts)
        {
            // IsRemoved is always false here, because the query above keeps only rows with
            // IsRemoved false. In online mode the dictionary indexer requires every shift's worker
            // to have been loaded.
            var workerShift = new WorkerShiftDto
            {
                Id = ws.Id,
                AutomaticCloseScheduleId = ws.AutomaticCloseScheduleId,
                WorkerId = isOnline ? workers[ws.WorkerId] : ws.WorkerId ,
                ArticulId = ws.ArticulId,
                FromLessonId = ws.FromLessonId,
                IsRemoved = ws.IsRemoved,

                WorkShifts = new List<WorkShiftDto>(),
                ShiftStart = new ShiftOperationDto
                {
                    Id = ws.ShiftStart.Id, Date = ws.ShiftStart.Date,
                    ShiftStatus = (int)ws.ShiftStart.ShiftStatus
                },
                ShiftEnd = new ShiftOperationDto
                {
                    Id = ws.ShiftEnd.Id, Date = ws.ShiftEnd.Date, ShiftStatus = (int)ws.ShiftEnd.ShiftStatus
                },
            };

            foreach (var work in ws.WorkShifts)
                workerShift.WorkShifts.Add(new WorkShiftDto
                {
                    Id = work.Id, Date = work.Date, ShiftStatus = (int)work.ShiftStatus, Rate = work.Rate
                });

            // The list is rebuilt sorted by Date descending, replacing the one filled in insertion
            // order above.
            workerShift.WorkShifts = workerShift.WorkShifts.OrderByDescending(ws => ws.Date).ToList();

            // Only the time of day is used, so the date part of either value has no effect on the
            // text.
            var shiftStart = ws.ShiftStart.Date?.TimeOfDay ?? shiftStartInterval.Value.TimeOfDay;
            var shiftEnd = ws.ShiftEnd.Date?.TimeOfDay ?? shiftEndInterval.Value.TimeOfDay;
            var from = $"Смена на кассе с {Time(shiftStart)} по {Time(shiftEnd)}\r\n";
            // For a shift within one day, for example 09:00 to 18:00, the result is the header
            // line followed by "09:00 - 18:00\n".
            var work1 = shiftStart < shiftEnd
                ? LessonFilter(from, Time(shiftStart), Time(shiftEnd))
                : "";
            // When the start is not before the end, for example 22:00 to 06:00, the range is split
            // at midnight into "22:00 - 00:00\n" and "00:00 - 06:00\n". Equal times take this
            // branch too.
            var work2 = shiftStart >= shiftEnd
                ? LessonFilter(from, Time(shiftStart), Time(new TimeSpan(00, 00, 00))) +
                  LessonFilter("", Time(TimeSpan.Zero), Time(shiftEnd))
                : "";
            workerShift.TimeWorks = work1 + work2;

            // This first report call is used only for SumProfit, which becomes the first title
            // when the shift started with the OnCash status.
            var overall = await _webApiClient.GetReport<ReportOverall>(ReportType.ShiftOverall, new
            {
                Workerid = ws.WorkerId,
                ShiftId = ws.Id
            }, CancellationToken.None);

            var shiftTitles = new List<TitleAndValue<decimal>>();
            // ProperTitle is indexed directly, so it needs an entry for every start status that
            // occurs.
            if (ws.ShiftStart.ShiftStatus == ShiftStatus.OnCash)
                shiftTitles.Add(new TitleAndValue<decimal>
                    {Title = ProperTitle[ShiftStatus.OnCash], TitleValue = overall.SumProfit});
            else
                shiftTitles.Add(new TitleAndValue<decimal>
                    {Title = ProperTitle[ws.ShiftStart.ShiftStatus], TitleValue = 0});

            // The second call to the same report type also passes MtIp from macAddresses. Its
            // titles are appended after the status title.
            var overallResult = await _webApiClient.GetReport<Result<ShiftOverallResponse>>(
                ReportType.ShiftOverall,
                new
                {
                    WorkerId = ws.WorkerId,
                    ShiftId = ws.Id,
                    MtIp = macAddresses.ToImmutableList()
                }, CancellationToken.None);

            // A null result, Data or Titles leaves only the status title.
            if (overallResult?.Data?.Titles != null)
                shiftTitles.AddRange(overallResult.Data.Titles);
            workerShift.ShiftTitles = shiftTitles;

            worksShifts.Add(workerShift);
        }

        return worksShifts;

        // Appends one "start - end" line to the given prefix and strips any NUL characters from
        // the combined text.
        static string LessonFilter(string currentresult, string start, string end)
        {
            var finalResult = $"{start} - {end}\n";
            return (currentresult + finalResult).Replace("\0", "");
        }

        string Time(TimeSpan time)
        {
            // The colon is escaped because TimeSpan custom formats treat it as a literal only when
            // escaped. hh gives the hours component, so any day part is dropped.
            return $"{time:hh\\:mm}";
        }
    }
}
