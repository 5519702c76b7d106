/*
 * Caches all key-value settings rows in a dictionary on first use and serves reads from it; writes
 * upsert the row, save, then update the dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public class SettingsService : ISettingsService
    {
        private readonly TelviDorDbContext _context;

        /// <summary>
        /// Null until the first load, then never reloaded, so changes made by other writers stay
        /// unseen by this instance.
        /// </summary>
        private Dictionary<string, string> _cache;

        public SettingsService(TelviDorDbContext context)
        {
            _context = context;
        }

        private async Task EnsureLoaded()
        {
            if (_cache != null)
                return;

            _cache = await _context.Set<WebEvnovikSettingsKV>()
                .ToDictionaryAsync(x => x.Key, x => x.Value);
        }

        public async Task<string> GetStringAsync(string key)
        {
            await EnsureLoaded();

            // Missing keys give null.
            return _cache.TryGetValue(key, out var val) ? val : null;
        }

        public async Task<bool> GetBoolAsync(string key)
        {
            var val = await GetStringAsync(key);

            // Missing or unparsable values give false.
            return bool.TryParse(val, out var b) && b;
        }

        public async Task SetStringAsync(string key, string value)
        {
            // Ensures _cache is non-null for the assignment after saving.
            await EnsureLoaded();

            var entity = await _context.Set<WebEvnovikSettingsKV>()
                .FirstOrDefaultAsync(x => x.Key == key);

            if (entity == null)
            {
                entity = new WebEvnovikSettingsKV
                {
                    Key = key,
                    Value = value
                };

                _context.Add(entity);
            }
            else
            {
                entity.Value = value;
            }

            await _context.SaveChangesAsync();
            // Runs only after a successful save, so a failed save leaves the cache unchanged.
            _cache[key] = value;
        }

        public Task SetBoolAsync(string key, bool value)
        {
            // Stores "True" or "False", which bool.TryParse reads back.
            return SetStringAsync(key, value.ToString());
        }

    }
}
