/*
 * Reads and writes the single stop-list notification settings row through the database context,
 * and falls back to the configured StopListOption values until a row exists. GetAsync reads
 * without tracking, so its result is detached from the context. UpdateAsync loads the tracked row
 * or adds a new one, copies the three fields onto it and saves.
 */
using System.Threading.Tasks;
using Telvidor.Application.Common.Options;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// The stop-list notification setting: one row, and until one is saved the values of the
    /// configuration's StopListOption section.
    /// </summary>
    public class StopListSettingService : IStopListSettingService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IOptions<StopListOption> _options;

        public StopListSettingService(TelviDorDbContext dbContext, IOptions<StopListOption> options)
        {
            _dbContext = dbContext;
            _options = options;
        }

        public async Task<StopListSetting> GetAsync()
        {
            // FirstOrDefaultAsync has no ordering, so it takes whichever row comes first. The
            // fallback object built from options is never added to the context, so reading never
            // creates a row.
            return await _dbContext.StopListSettings.AsNoTracking().FirstOrDefaultAsync() ?? new StopListSetting
            {
                NotifyWebEvnovik = _options.Value.NotifyWebEvnovik,
                Interval = _options.Value.Interval,
                Throttle = _options.Value.Throttle
            };
        }

        public async Task<StopListSetting> UpdateAsync(StopListSetting setting)
        {
            var stored = await _dbContext.StopListSettings.FirstOrDefaultAsync();
            // The first update inserts the row; later updates change it in place.
            if (stored == null)
            {
                stored = new StopListSetting();
                _dbContext.StopListSettings.Add(stored);
            }

            stored.NotifyWebEvnovik = setting.NotifyWebEvnovik;
            stored.Interval = setting.Interval;
            stored.Throttle = setting.Throttle;
            await _dbContext.SaveChangesAsync();
            return stored;
        }
    }
}
