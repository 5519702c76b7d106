/*
 * Looks up a customer's points balance, redeems points against an order and reverses a redemption
 * through the Tilla API service, recording each redemption in the database. Every operation first
 * loads the single Tilla settings row and the VCR settings row through GetSettingOrFail; if either
 * row is absent, the operation fails as not configured. The company INN from the VCR settings is
 * passed to the lookup and redeem API calls. Redemptions are stored as LoyaltyRedemption rows
 * carrying the external redemption ID, which ReverseAsync later uses to find and update the row.
 * API failures are logged as warnings and turned into failed results.
 */
using Evnovik.Integration;
using Evnovik.Integration.Tilla;
using Evnovik.Integration.Tilla.Models;
using Telvidor.Application.Contract.Models.Loyalty;
using Telvidor.Application.Contract.Services.Loyalty;
using TelviDor.Domain.Entities.Loyalty;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services.Loyalty;

public class TillaLoyaltyProvider : ILoyaltyProvider
{
    private readonly TelviDorDbContext _dbContext;
    private readonly ITillaApiService _tillaApiService;
    private readonly ILogger<TillaLoyaltyProvider> _logger;

    public LoyaltyProviderType ProviderType => LoyaltyProviderType.Tilla;

    public TillaLoyaltyProvider(
        TelviDorDbContext dbContext,
        ITillaApiService tillaApiService,
        ILogger<TillaLoyaltyProvider> logger)
    {
        _dbContext = dbContext;
        _tillaApiService = tillaApiService;
        _logger = logger;
    }

    public async Task<bool> IsAvailableAsync(CancellationToken ct = default)
    {
        // Only the first settings row is read; with no row, or a disabled one, the method returns
        // false.
        var setting = await _dbContext.TillaSettings.FirstOrDefaultAsync(ct);
        return setting?.IsEnabled ?? false;
    }

    public async Task<Result<LoyaltyLookupDto>> LookupBalanceAsync(string qrData, string customerCode = null, CancellationToken ct = default)
    {
        var setting = await GetSettingOrFail(ct);
        if (setting == null)
            return Result<LoyaltyLookupDto>.CreateFail(Constants.LoyaltyNotConfigured, "Tilla не настроена");

        // customerCode defaults to null and is forwarded unchanged alongside the QR data.
        var result = await _tillaApiService.LookupAsync(setting.Inn, qrData, customerCode, ct);

        if (!result.IsSuccess)
        {
            _logger.LogWarning("Tilla lookup failed: {Error}", result.Message);
            // The error fields of the API result are copied into a new ApiResult of the target DTO
            // type so the shared mapper can build a failed Result; no value is carried.
            return IntegrationResultMapper.FromApiResult<LoyaltyLookupDto>(new ApiResult<LoyaltyLookupDto>
            {
                ApiErrorCode = result.ApiErrorCode,
                ErrorCode = result.ErrorCode,
                HttpStatusCode = result.HttpStatusCode,
                Message = result.Message
            });
        }

        var data = result.Value;
        // Only the customer's ID, name and available points are passed on to the caller.
        return Result<LoyaltyLookupDto>.CreateSuccess(new LoyaltyLookupDto
        {
            CustomerId = data.Customer.Id,
            CustomerName = data.Customer.Name,
            AvailablePoints = data.Customer.AvailablePoints
        });
    }

    public async Task<Result<LoyaltyRedemptionResultDto>> RedeemAsync(int orderId, string qrData, string customerCode, int points, CancellationToken ct = default)
    {
        var setting = await GetSettingOrFail(ct);
        if (setting == null)
            return Result<LoyaltyRedemptionResultDto>.CreateFail(Constants.LoyaltyNotConfigured, "Tilla не настроена");

        // Проверка дубликата
        var existingRedemption = await _dbContext.LoyaltyRedemptions
            .FirstOrDefaultAsync(r => r.OrderId == orderId && r.Status == LoyaltyRedemptionStatus.Redeemed, ct);
        // Only a row in Redeemed status blocks a new redemption, so an order whose earlier
        // redemption was reversed can be redeemed again.
        if (existingRedemption != null)
            return Result<LoyaltyRedemptionResultDto>.CreateFail(80002, "Баллы уже списаны для этого заказа");

        // The key is built from the order's SyncId and the number of redemption rows already stored
        // for the order, e.g. "evnovik-redemption-order-<SyncId>-0" for an order with no rows.
        // Repeated calls for the same order share the key until a row is stored; it is stored on the row.
        var orderSyncId = await _dbContext.Orders.Where(t => t.Id == orderId).Select(t => t.SyncId).FirstOrDefaultAsync(ct);
        // The count includes rows of any status, so after one reversed redemption the next key
        // ends in "-1" rather than "-0".
        var priorRedemptions = await _dbContext.LoyaltyRedemptions.CountAsync(r => r.OrderId == orderId, ct);
        var idempotencyKey = $"evnovik-redemption-order-{orderSyncId}-{priorRedemptions}";
        var result = await _tillaApiService.RedeemAsync(setting.Inn, qrData, customerCode, points, idempotencyKey, ct);

        if (!result.IsSuccess)
        {
            _logger.LogWarning("Tilla redemption network failed: {Error}", result.Message);
            return IntegrationResultMapper.FromApiResult<LoyaltyRedemptionResultDto>(new ApiResult<LoyaltyRedemptionResultDto>
            {
                ApiErrorCode = result.ApiErrorCode,
                ErrorCode = result.ErrorCode,
                HttpStatusCode = result.HttpStatusCode,
                Message = result.Message
            });
        }

        var data = result.Value;
        // The stored points and remaining balance come from the API response, not from the
        // requested points, and AmountEquivalent is set to the same points count, so one point
        // counts as one unit of amount.
        var entity = new LoyaltyRedemption
        {
            OrderId = orderId,
            ExternalRedemptionId = data.RedemptionId,
            ProviderType = LoyaltyProviderType.Tilla,
            PointsRedeemed = data.PointsRedeemed,
            RemainingBalance = data.RemainingBalance,
            AmountEquivalent = data.PointsRedeemed,
            Status = LoyaltyRedemptionStatus.Redeemed,
            IdempotencyKey = idempotencyKey,
            CreatedAt = DateTime.Now
        };

        // The row is written only after the API reports success, so a failed call leaves no local
        // record and the duplicate check above does not block a retry.
        _dbContext.LoyaltyRedemptions.Add(entity);
        await _dbContext.SaveChangesAsync(ct);

        _logger.LogInformation(
            "Tilla redemption completed. OrderId: {OrderId}, RedemptionId: {RedemptionId}, Points: {Points}",
            orderId, data.RedemptionId, data.PointsRedeemed);

        return Result<LoyaltyRedemptionResultDto>.CreateSuccess(new LoyaltyRedemptionResultDto
        {
            RedemptionId = data.RedemptionId,
            PointsRedeemed = data.PointsRedeemed,
            RemainingBalance = data.RemainingBalance
        });
    }

    public async Task<Result> ReverseAsync(string redemptionId, string reason = null, CancellationToken ct = default)
    {
        var setting = await GetSettingOrFail(ct);
        if (setting == null)
            return Result.CreateFail(Constants.LoyaltyNotConfigured, "Tilla не настроена");

        // The row is found by the external redemption ID returned from RedeemAsync, not by order.
        var redemption = await _dbContext.LoyaltyRedemptions
            .FirstOrDefaultAsync(r => r.ExternalRedemptionId == redemptionId, ct);

        if (redemption == null)
            return Result.CreateFail(Constants.EntityNotFound, "Списание не найдено");

        // Проверяем не отменено ли уже
        if (redemption.Status == LoyaltyRedemptionStatus.Reversed)
            return Result.Success; // Идемпотентно - уже отменено

        // The date and a fresh GUID make the key different on every call; two attempts on the same
        // day for the same redemption still send different keys.
        var reversalIdempotencyKey = $"evnovik-reversal-{DateTime.UtcNow:yyyyMMdd}-{redemptionId}-{Guid.NewGuid():N}";
        var result = await _tillaApiService.ReverseAsync(redemptionId, reversalIdempotencyKey, reason, ct);

        // Если вернулась ошибка "уже отменено", обрабатываем как успех (идемпотентность)
        if (!result.IsSuccess)
        {
            // Проверяем, является ли ошибка "уже отменено"
            if (result.Message?.Contains("already been reversed", StringComparison.OrdinalIgnoreCase) == true)
            {
                // This case is recognised from the message text alone, matched case-insensitively;
                // any other failure is returned with only its error code and message.
                _logger.LogInformation(
                    "Tilla reversal already completed for RedemptionId: {RedemptionId}",
                    redemptionId);

                // Обновляем локальную запись
                redemption.Status = LoyaltyRedemptionStatus.Reversed;
                // On this path no external reversal ID or reversal key is stored, since the API
                // returned no value.
                redemption.ReversedAt = DateTime.Now;
                redemption.ReversalReason = reason;
                await _dbContext.SaveChangesAsync(ct);

                return Result.Success;
            }

            _logger.LogWarning("Tilla reversal returned error: {Error}", result.Message);
            return Result.CreateFail(result.ErrorCode, result.Message);
        }

        redemption.Status = LoyaltyRedemptionStatus.Reversed;
        // Unlike the already-reversed path, the success path also records the API's reversal ID
        // and the key that was sent.
        redemption.ExternalReversalId = result.Value.ReversalId;
        redemption.ReversalIdempotencyKey = reversalIdempotencyKey;
        redemption.ReversedAt = DateTime.Now;
        redemption.ReversalReason = reason;
        await _dbContext.SaveChangesAsync(ct);

        _logger.LogInformation(
            "Tilla reversal completed. RedemptionId: {RedemptionId}, ReversalId: {ReversalId}, Points: {Points}",
            redemptionId, result.Value.ReversalId, result.Value.PointsRestored);

        return Result.Success;
    }

    /// <summary>
    /// Both settings rows must exist; a missing one yields null rather than an exception, and each
    /// caller turns null into a not-configured failure.
    /// </summary>
    private async Task<TillaSettingInternal?> GetSettingOrFail(CancellationToken ct)
    {
        var setting = await _dbContext.TillaSettings.FirstOrDefaultAsync(ct);
        if (setting == null)
            return null;

        var vcrSetting = await _dbContext.VCRSettings.FirstOrDefaultAsync(ct);
        if (vcrSetting == null)
            return null;

        return new TillaSettingInternal
        {
            TillaSetting = setting,
            Inn = vcrSetting.CompnayINN
        };
    }
}

/// <summary>
/// Pairs the loaded Tilla settings row with the company INN so the public methods get both from one
/// call.
/// </summary>
internal class TillaSettingInternal
{
    public TillaSetting TillaSetting { get; set; }
    public string Inn { get; set; }
}
