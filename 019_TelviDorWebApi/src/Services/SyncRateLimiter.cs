/*
 * Spaces out sync batches: a short delay after most batches and a longer pause at every Nth batch,
 * both cancellable through the token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services;
public class SyncRateLimiter
{
    private readonly int _delayBetweenBatchesMs;
    private readonly int _pauseAfterBatches;
    private readonly int _pauseDurationMs;

    public SyncRateLimiter(
        int delayBetweenBatchesMs = 300,
        int pauseAfterBatches = 10,
        int pauseDurationMs = 5000)
    {
        _delayBetweenBatchesMs = delayBetweenBatchesMs;
        _pauseAfterBatches = pauseAfterBatches;
        _pauseDurationMs = pauseDurationMs;
    }

    public async Task ThrottleAsync(int currentBatchNumber, CancellationToken ct = default)
    {
        // With the defaults, batches 10, 20 and 30 wait 5000 ms, while batch 0 and all other
        // batches wait 300 ms.
        if (currentBatchNumber > 0 && currentBatchNumber % _pauseAfterBatches == 0)
        {
            await Task.Delay(_pauseDurationMs, ct);
        }
        else
        {
            await Task.Delay(_delayBetweenBatchesMs, ct);
        }
    }
}
