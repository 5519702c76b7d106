/*
 * Keeps at most one Tasnif settings row. GetAsync returns it untracked, or null when none has been
 * saved. UpdateAsync copies Url, Login, Password and IgnoreLabelValidation onto the tracked row,
 * creates the row on first use, then saves.
 */
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// The Tasnif settings row (at most one), kept as the settings dialog sends it.
    /// </summary>
    public class TasnifSettingService : ITasnifSettingService
    {
        private readonly TelviDorDbContext _dbContext;

        public TasnifSettingService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// There are no defaults here: callers get null until UpdateAsync has run once.
        /// </summary>
        public Task<TasnifSetting> GetAsync() => _dbContext.TasnifSettings.AsNoTracking().FirstOrDefaultAsync();

        public async Task<TasnifSetting> UpdateAsync(TasnifSetting setting)
        {
            var stored = await _dbContext.TasnifSettings.FirstOrDefaultAsync();
            if (stored == null)
            {
                stored = new TasnifSetting();
                _dbContext.TasnifSettings.Add(stored);
            }

            // Every field is overwritten, so a null sent for one of them clears it.
            stored.Url = setting.Url;
            stored.Login = setting.Login;
            stored.Password = setting.Password;
            stored.IgnoreLabelValidation = setting.IgnoreLabelValidation;
            await _dbContext.SaveChangesAsync();
            return stored;
        }
    }
}
