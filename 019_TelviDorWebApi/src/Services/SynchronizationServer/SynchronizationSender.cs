/*
 * Pushes locally stored records that need synchronization to a remote sync API, then marks them as
 * sent in the database. SendAllStoredData checks the call-center flag and the CanSync setting,
 * then takes a static semaphore so only one run proceeds at a time. It then asks the model builder
 * for a dictionary of batch loaders, keyed by model type, HTTP method and request shape.
 * SendStoredDataInner calls each loader until it yields nothing, throttles and sends every batch,
 * and then closes MakeEntitySended over the batch's entity type through reflection to clear
 * NeedSync and store returned ArticulIds. The change tracker is cleared after each batch so later
 * reads do not reuse stale tracked entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Licensing;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Builders;
using TelviDor.WebApi.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Services.SynchronizationServer; 

public class SynchronizationSender : ISynchronizationSender
{
    /// <summary>
    /// Static with a count of 1, so every instance in the process shares one slot and at most one
    /// run executes at a time.
    /// </summary>
    private static SemaphoreSlim _semaphoreSlim = new(1, 1);
    private readonly SynchronizationDbContext _dbContext;
    private readonly IBeforeSyncSender _beforeSyncSender;
    private readonly ISynchronizationBaseApiService _synchronizationBaseApiService;
    private readonly ISynchronizationModelBuilder _synchronizationBuilder;
    private readonly IFeatureService _featureService;
    private readonly ILogger<SynchronizationSender> _logger;
    public SynchronizationType SynchronizationType { get; }
    public bool IsCallCenter { get; }
    /// <summary>
    /// Reset at the start of each run and, on a failed send, set to whether that response was 403
    /// Forbidden.
    /// </summary>
    public bool LastError403 { get; set; }
    public List<FunctionPresentation> ListofFunctions { get; } = new();
    /// <summary>
    /// ThrottleAsync receives the per-entity-type batch number before each batch is sent.
    /// </summary>
    private readonly SyncRateLimiter _rateLimiter = new(300, 10, 5000);

    public SynchronizationSender(SynchronizationDbContext dbContext, IBeforeSyncSender beforeSyncSender,
        IApplicationStateProvider applicationStateProvider,
        ISynchronizationBaseApiService synchronizationBaseApiService, ISynchronizationModelBuilder synchronizationBuilder,
        IFeatureService featureService,
        ILogger<SynchronizationSender> logger)
    {
        _dbContext = dbContext;
        _beforeSyncSender = beforeSyncSender;
        _synchronizationBaseApiService = synchronizationBaseApiService;
        _synchronizationBuilder = synchronizationBuilder;
        _featureService = featureService;
        _logger = logger;
        // Both values are read once here, so this instance never sees later changes to the
        // application state.
        SynchronizationType = applicationStateProvider.SynchronizationType;
        IsCallCenter = applicationStateProvider.IsCallCenter;
    }


    public async Task<Result> SendAllStoredData()
    {
        // Returns before the database or the semaphore is touched.
        if (IsCallCenter)
        {
            return Result.CreateFail("Call center");
        }

        LastError403 = false;
        _logger.LogInformation("Try start Synchronization");
        var settings = await _dbContext.SynchronizationSetting.FirstOrDefaultAsync();
        if (!settings.CanSync)
        {
            return Result.CreateFail(Constants.NoInternetConnection);
        }

        // Tracks whether WaitAsync granted the slot, so the finally block releases only a slot
        // this call holds; releasing an unheld slot would exceed the maximum count of 1 and throw.
        bool acquired = false;
        try
        {
            // Wait up to 30 minutes for the semaphore, then skip this run
            acquired = await _semaphoreSlim.WaitAsync(TimeSpan.FromMinutes(30));
            if (!acquired)
            {
                _logger.LogWarning("Sync semaphore timeout, skipping this run");
                return Result.CreateFail("Already running");
            }

            // The builder must have its loaders registered before Build returns the dictionary.
            _synchronizationBuilder.AddAll();

            return await SendStoredDataInner(_synchronizationBuilder.Build());
        }
        finally
        {
            if (acquired)
            {
                _semaphoreSlim.Release();
            }
        }
    }

    private async Task<Result> SendStoredDataInner(
        Dictionary<SynchronizationBuilderKey, Func<Task<IEnumerable<IDto>>>> items)
    {
        _logger.LogInformation("Strat Synchronization");

        try
        {
            // Read once per run; when the feature is off, every OrderOutCome entry is skipped.
            bool isWarehouseEnabled = await _featureService.IsEnabled(Feature.WarehouseMovement);

            // These two sends complete before any dictionary entry is processed.
            await _beforeSyncSender.SendSyncServiceItems();
            await _beforeSyncSender.SendTablesAndHalls();

            foreach (var (key, entities) in items)
            {
                int batchNumber = 0;

                if (!isWarehouseEnabled && key.ModelType == typeof(OrderOutCome)) continue;

                // The same loader is called again on each pass; the loop ends only when a call
                // yields null or no items, or when a send fails.
                while (true)
                {
                    var entityList = await entities();
                    // A null result is counted as 0 and ends this entry like an empty one.
                    var count = entityList?.Count() ?? 0;

                    if (count == 0)
                    {
                        // Clear tracked entities so next query reads fresh from DB
                        _dbContext.ChangeTracker.Clear();
                        break;
                    }

                    batchNumber++;
                    await _rateLimiter.ThrottleAsync(batchNumber);

                    _logger.LogInformation(
                        "Sending {EntityType} batch #{BatchNumber}, count = {Count}",
                        key.ModelType.Name, batchNumber, count);

                    var response = await MakeRequest(entityList, key.Method, key.SynchronizationModelType);

                    // MakeEntitySended is generic over an entity type known only at runtime as
                    // key.ModelType, so it is closed with MakeGenericMethod and the returned Task
                    // is awaited.
                    var entityQuery = nameof(MakeEntitySended);
                    var genericMethodInfo =
                        typeof(SynchronizationSender).GetMethod(entityQuery, new[] { typeof(List<SuccessSynchronizedEntity>) });
                    // Marking happens before the success check, so in object mode DTOs sent before
                    // a failure are still recorded. For example, if the third of five fails, the
                    // first two are marked and the run then returns Fail.
                    var task = genericMethodInfo.MakeGenericMethod(key.ModelType).Invoke(this, new object[] { response.Entities });
                    await ((Task)task).ConfigureAwait(false);
                    _dbContext.ChangeTracker.Clear();

                    if (!response.IsSuccess)
                    {
                        return Result.Fail;
                    }
                }
            }

            return Result.Success;
        }
        finally
        {
            _logger.LogInformation("Synchronization is completed");
            // Runs on success, failure and exception alike, so the context holds no tracked
            // entities when the run ends.
            _dbContext.ChangeTracker.Clear();
        }

    }

    /// <summary>
    /// Array mode with an empty batch falls through to the failure tuple, and so does any model
    /// type not handled here.
    /// </summary>
    private async Task<(bool IsSuccess, IEnumerable<SuccessSynchronizedEntity> Entities)> MakeRequest(
        IEnumerable<IDto> dtos, string httpMethod = "POST",
        SynchronizationModelType synchronizationModelType = SynchronizationModelType.Object)
    {
        switch (synchronizationModelType)
        {
            case SynchronizationModelType.Object:
                return await MakeOneObjectRequest(dtos, httpMethod);

            // The Any guard matters because the array overload of MakeRequest calls First, which
            // throws on an empty sequence.
            case SynchronizationModelType.Array when dtos.Any():
                return await MakeArrayRequest(dtos, httpMethod);
        }

        return (false, Enumerable.Empty<SuccessSynchronizedEntity>());
    }

    private async Task<(bool isSuccess, IEnumerable<SuccessSynchronizedEntity> entities)> MakeOneObjectRequest(
        IEnumerable<IDto> dtos, string httpMethod = "POST")
    {
        var successIds = new List<SuccessSynchronizedEntity>();
        foreach (var dto in dtos)
        {
            var response = await MakeRequest(dto, httpMethod);
            if (!response.IsSuccess)
            {
                // Sending stops at the first failed DTO, and the partial list of successes
                // gathered so far is returned.
                LastError403 = response.StatusCode is HttpStatusCode.Forbidden;
                _logger.LogWarning($"Couldnt sync {dto.Id}");
                return (false, successIds);
            }

            if (dto is RemovedEntityDto removedEntity)
            {
                // Removed-entity DTOs report their ObjectId with ArticulId 0, so no ArticulId is
                // written for them.
                successIds.Add(new SuccessSynchronizedEntity(removedEntity.ObjectId, 0));
            }
            else
            {
                successIds.Add(new SuccessSynchronizedEntity(dto.Id, response.ArticulId));
            }
        }

        return (true, successIds);
    }

    private async Task<(bool isSuccess, IEnumerable<SuccessSynchronizedEntity> entities)> MakeArrayRequest(
        IEnumerable<IDto> dtos, string httpMethod = "POST")
    {
        var successIds = new List<SuccessSynchronizedEntity>();
        var response = await MakeRequest(dtos, httpMethod);
        if (!response.IsSuccess)
        {
            LastError403 = response.StatusCode is HttpStatusCode.Forbidden;
            _logger.LogWarning("Couldnt sync  array dto");
            return (false, successIds);
        }

        // Array mode reports every DTO with ArticulId 0, so the batch ArticulId update, which
        // keeps only values above 0, writes nothing for these.
        return (true, dtos.Select(f => new SuccessSynchronizedEntity(f.Id, 0)));
    }

    private async Task<SynchronizationResponse> MakeRequest(IEnumerable<IDto> dtos, string httpMethod = "POST")
    {
        // The whole array is posted to the first DTO's Url, so every DTO in a batch is expected to
        // share one endpoint.
        var dto = dtos.First();
        try
        {
            var s = new SynchronizationRequest
            {
                Body = JsonConvert.SerializeObject(dtos), HttpMethod = httpMethod,
                UrlFragment = dto.Url
            };
            var response = await _synchronizationBaseApiService.MakeRequest(s);
            return response;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "synchronization array = {Url} ,inner ={Inner}", dto.Url, e.InnerException?.ToString());
        }

        // Exceptions are logged and turned into SynchronizationResponse.Error instead of
        // propagating to the send loop.
        return SynchronizationResponse.Error;
    }


    private async Task<SynchronizationResponse> MakeRequest(IDto dto, string httpMethod = "POST")
    {
        try
        {
            var s = new SynchronizationRequest
                {Body = JsonConvert.SerializeObject(dto), HttpMethod = httpMethod, UrlFragment = dto.Url};
            var response = await _synchronizationBaseApiService.MakeRequest(s);
            return response;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "synchronization error Url:{Url} Id:{Id} \n Inner:{Inner}", dto.Url, dto.Id,
                e.InnerException?.ToString());
        }

        return SynchronizationResponse.Error;
    }

    /// <summary>
    /// Must stay public: the reflection lookup in SendStoredDataInner uses GetMethod without
    /// binding flags, which finds public members only. An empty success list returns without
    /// touching the database.
    /// </summary>
    public async Task MakeEntitySended<T>(IEnumerable<SuccessSynchronizedEntity> successSynchronizeds)
        where T : BaseEntity, ISyncable, new()
    {
        var successList = successSynchronizeds.ToList();
        if (!successList.Any()) return;

        // These three types are updated through tracked entities and retried on concurrency
        // conflicts; every other type goes through the bulk update.
        var entityTypesWithConcurrency = new[] { typeof(Order), typeof(AccountTransaction), typeof(AccountTransactionHistory) };
        var entityType = typeof(T);

        if (entityTypesWithConcurrency.Contains(entityType))
        {
            await MakeEntitySendedWithConcurrency<T>(successList);
            return;
        }

        await MakeEntitySendedBatch<T>(successList);
    }

    private async Task MakeEntitySendedWithConcurrency<T>(List<SuccessSynchronizedEntity> successList)
        where T : BaseEntity, ISyncable
    {
        var successDict = successList.ToDictionary(x => x.Id);
        bool savedChanges = false;

        do
        {
            try
            {
                // Only entities the context is already tracking are updated, for example those
                // loaded for this batch; nothing is queried here.
                var entries = _dbContext.ChangeTracker.Entries<T>().ToList();

                foreach (var entry in entries)
                {
                    if (successDict.TryGetValue(entry.Entity.Id, out var success))
                    {
                        entry.Entity.NeedSync = false;
                        // An ArticulId that is already nonzero is left unchanged.
                        if (entry.Entity is IArticul articul && articul.ArticulId == 0)
                        {
                            articul.ArticulId = success.ArticulId;
                        }
                    }
                }

                await _dbContext.SaveChangesAsync();
                savedChanges = true;
            }
            catch (DbUpdateConcurrencyException ex)
            {
                // Conflicting entries are detached so the retry re-reads the tracker without them.
                // They keep NeedSync set, and the remaining entities are saved on the next pass.
                foreach (var entry in ex.Entries)
                {
                    entry.State = EntityState.Detached;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not update entity {EntityType} with concurrency", typeof(T).Name);
                // Any other error is logged, and the flag is set only to leave the loop without
                // retrying.
                savedChanges = true;
            }
        } while (!savedChanges);

        _dbContext.ChangeTracker.Clear();
    }

    private async Task MakeEntitySendedBatch<T>(List<SuccessSynchronizedEntity> successList)
        where T : BaseEntity, ISyncable, new()
    {
        try
        {
            var idList = successList.Select(x => x.Id).ToList();

            // Bulk update NeedSync=false
            await _dbContext.Set<T>()
                .Where(t => idList.Contains(t.Id))
                .IgnoreQueryFilters()
                .ExecuteUpdateAsync(s => s.SetProperty(x => x.NeedSync, false));

            // Bulk update ArticulId (only update rows where ArticulId is still 0)
            if (typeof(IArticul).IsAssignableFrom(typeof(T)) &&
                !(SynchronizationType != SynchronizationType.None && typeof(T) == typeof(Product)))
            {
                var articulUpdates = successList.Where(x => x.ArticulId > 0).ToList();
                if (articulUpdates.Any())
                {
                    var entityType = _dbContext.Model.FindEntityType(typeof(T));
                    var tableName = entityType?.GetTableName();

                    if (!string.IsNullOrEmpty(tableName))
                    {
                        // Parameters come in pairs: entry i uses @p(2i) for the Id and @p(2i+1)
                        // for the ArticulId. For updates (Id 7, 40) and (Id 9, 41), this builds
                        // "WHEN "Id" = @p0 THEN @p1 WHEN "Id" = @p2 THEN @p3" with IN (@p0,@p2)
                        // and parameters [7, 40, 9, 41].
                        var whenClauses = string.Join(" ", articulUpdates.Select((u, i) =>
                            $"WHEN \"Id\" = @p{i * 2} THEN @p{i * 2 + 1}"));
                        var whereClause = string.Join(",", articulUpdates.Select((u, i) => $"@p{i * 2}"));
                        var sql = $"UPDATE \"{tableName}\" SET \"ArticulId\" = CASE {whenClauses} END WHERE \"Id\" IN ({whereClause}) AND \"ArticulId\" = 0";
                        // SelectMany emits Id then ArticulId per update, matching the numbering in
                        // the WHEN clauses.
                        var parameters = articulUpdates.SelectMany((u, i) => new object[] { u.Id, u.ArticulId }).ToArray();
                        await _dbContext.Database.ExecuteSqlRawAsync(sql, parameters);
                    }
                }
            }

            _dbContext.ChangeTracker.Clear();
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the sync run continues even if these rows stay
            // marked as needing sync.
            _logger.LogError(ex, "Could not update entity {EntityType}", typeof(T).Name);
        }
    }
}
