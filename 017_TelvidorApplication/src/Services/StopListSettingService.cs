using System.Threading.Tasks;
using Telvidor.Application.Common.Options;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;

namespace Telvidor.Application.Services;

/// <summary>
/// The stop-list notification setting: one row, and until one is saved the values of the
/// configuration's StopListOption section.
/// </summary>
public class StopListSettingService(TelviDorDbContext dbContext, IOptions<StopListOption> options) : IStopListSettingService
{
    public async Task<StopListSetting> GetAsync()
    {
        return await dbContext.StopListSettings.AsNoTracking().FirstOrDefaultAsync() ?? new StopListSetting
        {
            NotifyWebEvnovik = options.Value.NotifyWebEvnovik,
            Interval = options.Value.Interval,
            Throttle = options.Value.Throttle
        };
    }

    public async Task<StopListSetting> UpdateAsync(StopListSetting setting)
    {
        var stored = await dbContext.StopListSettings.FirstOrDefaultAsync();
        if (stored == null)
        {
            stored = new StopListSetting();
            dbContext.StopListSettings.Add(stored);
        }

        stored.NotifyWebEvnovik = setting.NotifyWebEvnovik;
        stored.Interval = setting.Interval;
        stored.Throttle = setting.Throttle;
        await dbContext.SaveChangesAsync();
        return stored;
    }
}
