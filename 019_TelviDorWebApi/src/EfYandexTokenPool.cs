/*
 * Hands out map-service tokens stored in the database, choosing among the enabled tokens of the
 * requested type the ones used longest ago and charging one use against each token's daily quota.
 * GetTokenAsync saves the raised counter before returning the token, so the quota is counted in
 * the database and not in memory. ReportRateLimitedAsync pushes a token's count up to its limit,
 * which makes GetTokenAsync skip that token until its reset time passes.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi;

public sealed class EfYandexTokenPool(TelviDorDbContext mainRepository) : IYandexTokenPool
{
    private readonly TelviDorDbContext _dbContext = mainRepository;

    public async Task<string?> GetTokenAsync(YandexMapTokenType type, CancellationToken ct = default)
    {
        // Each pass over the candidates is followed by a 50 ms pause, so with no usable token the
        // method returns null after five passes, roughly 250 ms plus query time.
        const int maxAttempts = 5;

        var attempt = 0;
        
        while (attempt < maxAttempts)
        {
            var now = DateTime.Now;

            // A null LastUsed sorts as DateTime.MinValue, so tokens that have never been used come
            // first; only ten tokens are examined per pass.
            var candidates = await _dbContext.Set<YandexMapToken>()
                .Where(t => t.Type == type && !t.IsDisabled)
                .OrderBy(t => t.LastUsed ?? DateTime.MinValue)
                .Take(10)
                .ToListAsync(ct);

            foreach (var t in candidates)
            {
                // reset daily quota
                if (t.ResetAt <= now)
                {
                    // The next reset is midnight at the start of the following day, e.g. a token
                    // checked at 15:20 gets ResetAt at 00:00 of the next date.
                    t.UsedToday = 0;
                    t.ResetAt = now.Date.AddDays(1);
                }

                if (t.UsedToday >= t.DailyLimit)
                    continue;

                t.UsedToday += 1;
                t.LastUsed = now;

                try
                {
                    // The counter and timestamp reach the database in this save, and the token is
                    // returned only after the save succeeds.
                    await _dbContext.SaveChangesAsync();
                    return t.Token;
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    // A concurrency conflict reloads the failed entries from the database, and
                    // the loop moves on to the next candidate.
                    foreach (var entry in ex.Entries)
                        await entry.ReloadAsync(ct);
                    await Task.Delay(10, ct);
                }
            }
            
            await Task.Delay(50, ct);
            attempt++;
        }

        return null;
    }

    public async Task ReportSuccessAsync(YandexMapTokenType type, string token, CancellationToken ct = default)
    {
        await Task.CompletedTask;
    }

    public async Task ReportRateLimitedAsync(YandexMapTokenType type, string token, CancellationToken ct = default)
    {
        // DB-level safety: if Yandex throttles us, stop using this token
        // until the next reset window.
        var dbToken = await _dbContext.Set<YandexMapToken>()
            .FirstOrDefaultAsync(x => x.Type == type && x.Token == token, ct);

        if (dbToken is null)
            return;

        // Math.Max keeps a count that is already above the limit; the UsedToday >= DailyLimit
        // check then skips this token until ResetAt passes and the count is zeroed.
        dbToken.UsedToday = Math.Max(dbToken.UsedToday, dbToken.DailyLimit);
        await _dbContext.SaveChangesAsync();
    }
}
