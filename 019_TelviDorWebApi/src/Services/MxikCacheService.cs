/*
 * Mirrors the mxik code list from the synchronization API into the MxikPrefixes table, matching
 * rows by Value, and reads the table back. The load updates titles of matching rows, adds unknown
 * values and removes rows missing from the fetched list, then saves everything in one call. Any
 * exception along the way is logged and returned as a failed Result. GetMxikPrefixes lists the
 * rows newest first.
 */
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data.Common;
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services;

public class MxikCacheService : IMxikCacheService
{
    private readonly TelviDorDbContext _dbContext;
    private readonly ISynchronizationApiClient _synchronizationApiClient;
    private readonly ILogger<MxikCacheService> _logger;

    public MxikCacheService(TelviDorDbContext dbContext, ISynchronizationApiClient synchronizationApiClient, ILogger<MxikCacheService> logger)
    {
        _dbContext = dbContext;
        _synchronizationApiClient = synchronizationApiClient;
        _logger = logger;
    }

    public async Task<Result> LoadMxikDataFromWebEvnovik()
    {
        try
        {
            var mxikContainer = await _synchronizationApiClient.LoadMxikCodes();

            // Keyed by Value, so duplicate Values already in the table make ToDictionaryAsync
            // throw. The catch below then turns that into a failed Result.
            var dict = await _dbContext.MxikPrefixes
                .ToDictionaryAsync(t => t.Value);

            // Holds the ids of rows matched by the fetched list. Every row not in it is deleted
            // afterwards.
            var processedIds = new HashSet<int>();

            foreach (var mxikDto in mxikContainer.MxikList)
            {
                // Example: the table holds A and B, and the API sends A and C. A's title is
                // updated, C is added and B is removed. The dictionary is not updated with new
                // rows, so a value repeated in the fetched list but absent from the table is added
                // twice.
                if (dict.TryGetValue(mxikDto.Value, out var mxikPrefix))
                {
                    mxikPrefix.Title = mxikDto.Title;

                    processedIds.Add(mxikPrefix.Id);
                }
                else
                {
                    var mxikPrefixDb = new MxikPrefix() { Value = mxikDto.Value, Title = mxikDto.Title };

                    _dbContext.MxikPrefixes.Add(mxikPrefixDb);
                }
            }

            var deletedPrefixes = dict.Values.Where(t => !processedIds.Contains(t.Id)).ToList();

            if (deletedPrefixes.Any())
            {
                _dbContext.MxikPrefixes.RemoveRange(deletedPrefixes);
            }

            // Adds, updates and removals are all saved in this single call.
            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Что то пошло не так при попытке загрузить mxik коды");

            // Callers get only the generic Constants.SomethingWentWrong message. The exception
            // detail goes to the log.
            return Result.CreateFail(Constants.SomethingWentWrong);
        }
    }

    public async Task<IEnumerable<MxikPrefix>> GetMxikPrefixes()
    {
        var mxikPrefixes = await _dbContext.MxikPrefixes.OrderByDescending(t => t.CreatedAt).ToListAsync();

        return mxikPrefixes;
    }
}
