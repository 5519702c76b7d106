/*
 * Sends loyalty balance lookups and point redemptions to the first injected provider whose
 * IsAvailableAsync returns true, probing providers again in enumeration order on every call.
 * Reversals skip that probe and go to the provider whose type is stored on the order's confirmed
 * redemption record. When no suitable provider exists, both paths return a failed Result with a
 * code rather than throwing. The enabled flag comes from the first TillaSettings row, and the
 * reported provider type is a fixed value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities.Loyalty;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models.Loyalty;
using Telvidor.Application.Contract.Services.Loyalty;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services.Loyalty;

public class LoyaltyManager : ILoyaltyManager
{
    private readonly TelviDorDbContext _dbContext;
    private readonly IEnumerable<ILoyaltyProvider> _providers;
    private readonly ILogger<LoyaltyManager> _logger;

    public LoyaltyManager(
        TelviDorDbContext dbContext,
        IEnumerable<ILoyaltyProvider> providers,
        ILogger<LoyaltyManager> logger)
    {
        _dbContext = dbContext;
        _providers = providers;
        _logger = logger;
    }

    /// <summary>
    /// Only the first settings row is read, and when there is no row at all the loyalty feature
    /// counts as disabled.
    /// </summary>
    public async Task<bool> IsLoyaltyEnabledAsync(CancellationToken ct = default)
    {
        var tillaSettings = await _dbContext.TillaSettings.FirstOrDefaultAsync(ct);
        return tillaSettings?.IsEnabled ?? false;
    }

    /// <summary>
    /// Returns a fixed type regardless of settings or of which provider GetActiveProviderAsync
    /// would actually pick.
    /// </summary>
    public LoyaltyProviderType GetActiveProvider()
    {
        return LoyaltyProviderType.ExternalTilla;
    }

    public async Task<Result<LoyaltyLookupDto>> LookupAsync(string qrData, string customerCode = null, 
        CancellationToken ct = default)
    {
        // Providers are re-probed on each call, so a lookup and a later redemption can reach
        // different providers if availability changes in between.
        var provider = await GetActiveProviderAsync(ct);
        if (provider == null)
        {
            return Result<LoyaltyLookupDto>.CreateFail(Constants.LoyaltyNotConfigured,
                "Система лояльности не настроена");
        }

        return await provider.LookupBalanceAsync(qrData, customerCode, ct);
    }

    public async Task<Result<LoyaltyRedemptionResultDto>> RedeemAsync(int orderId, string qrData, string customerCode,
        int points, CancellationToken ct = default)
    {
        var provider = await GetActiveProviderAsync(ct);
        if (provider == null)
        {
            return Result<LoyaltyRedemptionResultDto>.CreateFail(Constants.LoyaltyNotConfigured,
                "Система лояльности не настроена");
        }

        return await provider.RedeemAsync(orderId, qrData, customerCode, points, ct);
    }

    public async Task<Result> ReverseRedemptionAsync(int orderId, string reason = null, CancellationToken ct = default)
    {
        // Only a Confirmed redemption is reversed; an order with none returns Success without
        // calling any provider, and with several the first one found is used.
        var redemption = await _dbContext.LoyaltyRedemptions
            .FirstOrDefaultAsync(r => r.OrderId == orderId && r.Status == LoyaltyRedemptionStatus.Confirmed, ct);

        if (redemption == null)
        {
            return Result.Success;
        }

        // The provider is chosen by the type recorded on the redemption, and its availability is
        // not checked, so the reversal goes to the provider that issued it.
        var provider = _providers.FirstOrDefault(p => p.ProviderType == redemption.ProviderType);
        if (provider == null)
        {
            _logger.LogWarning("Loyalty provider {ProviderType} not found for reversal", redemption.ProviderType);
            return Result.CreateFail(Constants.LoyaltyProviderNotFound, "Провайдер лояльности не найден");
        }

        return await provider.ReverseAsync(redemption.ExternalRedemptionId, reason, ct);
    }

    /// <summary>
    /// Awaits IsAvailableAsync one provider at a time and stops at the first true; returns null
    /// when no provider is registered or none is available.
    /// </summary>
    private async Task<ILoyaltyProvider> GetActiveProviderAsync(CancellationToken ct)
    {
        foreach (var provider in _providers)
        {
            if (await provider.IsAvailableAsync(ct))
            {
                return provider;
            }
        }

        return null;
    }
}
