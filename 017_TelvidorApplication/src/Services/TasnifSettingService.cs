using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services;

/// <summary>
/// The Tasnif settings row (at most one), kept as the settings dialog sends it.
/// </summary>
public class TasnifSettingService(TelviDorDbContext dbContext) : ITasnifSettingService
{
    public Task<TasnifSetting> GetAsync() => dbContext.TasnifSettings.AsNoTracking().FirstOrDefaultAsync();

    public async Task<TasnifSetting> UpdateAsync(TasnifSetting setting)
    {
        var stored = await dbContext.TasnifSettings.FirstOrDefaultAsync();
        if (stored == null)
        {
            stored = new TasnifSetting();
            dbContext.TasnifSettings.Add(stored);
        }

        stored.Url = setting.Url;
        stored.Login = setting.Login;
        stored.Password = setting.Password;
        stored.IgnoreLabelValidation = setting.IgnoreLabelValidation;
        await dbContext.SaveChangesAsync();
        return stored;
    }
}
