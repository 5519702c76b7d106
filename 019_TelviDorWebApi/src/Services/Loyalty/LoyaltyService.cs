/*
 * Connects the ordering backend to an external loyalty provider: it keeps a local copy of the
 * provider's cashback rules and forwards customer, redemption, hold and card requests to the
 * provider. Settings flow one way. The provider's settings are fetched, written over the local
 * tables inside one database transaction, and then read back from those tables. Redeem, hold and
 * redeem-calculation calls first require a local settings row with IsEnabled set. They then
 * translate local order and payment-method ids into the provider's Guid identifiers. Provider
 * failures are returned as failed results through IntegrationResultMapper; exceptions come from
 * settings sync, database calls and unknown payment-method ids.
 */
using Evnovik.Integration;
using Evnovik.Integration.EvnovikLoyalty;
using Evnovik.Integration.EvnovikLoyalty.Models;
using Telvidor.Application.Contract.Models;
using TelviDor.Domain.Entities.Loyalty;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.DTO.Loyalty;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Services.Loyalty;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Loyalty;

/// <summary>
/// Each public method reads local loyalty tables, calls the provider, or does both; apart from
/// settings sync and RedeemAsync, a successful provider call writes nothing to the database.
/// </summary>
public class LoyaltyService : ILoyaltyService
{
    /// <summary>
    /// Every outbound call goes through this client, and the class checks IsSuccess on each
    /// returned result before reading its Value.
    /// </summary>
    private readonly IEvnovikLoyaltyApiService _evnovikLoyaltyApiService;
    /// <summary>
    /// Settings sync uses this context inside an explicit transaction, while RedeemAsync saves its
    /// redemption row with a plain SaveChangesAsync.
    /// </summary>
    private readonly TelviDorDbContext _dbContext;
    private readonly ILogger<LoyaltyService> _logger;

    public LoyaltyService(
        IEvnovikLoyaltyApiService evnovikLoyaltyApiService,
        TelviDorDbContext dbContext,
        ILogger<LoyaltyService> logger)
    {
        _evnovikLoyaltyApiService = evnovikLoyaltyApiService;
        _dbContext = dbContext;
        _logger = logger;
    }

    /// <summary>
    /// The returned DTO is re-read through GetLoyaltySettingsAsync, so it reflects what the
    /// database holds after the save rather than the raw provider payload.
    /// </summary>
    public async Task<LoyaltySettingsDto> SyncLoyaltySettingsAsync()
    {
        try
        {
            var result = await _evnovikLoyaltyApiService.GetLoyaltySettings();

            // A failed provider result is not treated as an error here: the last synced settings
            // are returned unchanged, or a null Setting if nothing was ever stored.
            if (!result.IsSuccess)
            {
                return await GetLoyaltySettingsAsync();
            }

            await SaveSettingsToDbAsync(result.Value);

            return await GetLoyaltySettingsAsync();
        }
        catch (Exception ex)
        {
            // Exceptions from the provider call or from the transactional save, which has already
            // rolled back, are logged and rethrown with their original stack.
            _logger.LogError(ex, "Error syncing loyalty settings from external API");
            throw;
        }
    }

    /// <summary>
    /// Builds the settings DTO from the database alone with five separate queries, with no provider
    /// call. With no settings row, Setting is null while the four lists may still hold entries;
    /// with empty tables the lists are empty, not null.
    /// </summary>
    public async Task<LoyaltySettingsDto> GetLoyaltySettingsAsync()
    {
        // Only the first row is read; the sync adds a row only when none exists and otherwise
        // updates the one it finds.
        var localSettings = await _dbContext.LoyaltyCashbackSettings
                    .AsNoTracking()
                    .FirstOrDefaultAsync();

        var allowedOrderTypes = await _dbContext.LoyaltyAllowedOrderTypes
            .Select(x => x.OrderType).ToListAsync();

        // Each entry pairs the link row's own Id with a title read through its navigation at query
        // time, so a renamed payment method, category or product shows its current title.
        var allowedPaymentMethods = await _dbContext.LoyaltyAllowedPaymentMethods
            .Select(x =>
                new IdAndTitle(x.Id, x.PaymentMethod.Title))
            .ToListAsync();

        var excludedCategories = await _dbContext.LoyaltyExcludedCategories
            .Select(x =>
                new IdAndTitle(x.Id, x.Category.Title))
            .ToListAsync();

        var excludedProducts = await _dbContext.LoyaltyExcludedProducts
            .Select(x =>
                new IdAndTitle(x.Id, x.Product.Title))
            .ToListAsync();

        return new LoyaltySettingsDto
        {
            Setting = localSettings == null ? null : new LoyaltyCashbackSettingDesktopDto
            {
                IsEnabled = localSettings.IsEnabled,
                EarnPercent = localSettings.EarnPercent,
                EarnUnlim = localSettings.EarnUnlim,
                EarnDailyMaxAmount = localSettings.EarnDailyMaxAmount,
                EarnDailyMaxChecks = localSettings.EarnDailyMaxChecks,
                RedeemUnlim = localSettings.RedeemUnlim,
                RedeemDailyMaxAmount = localSettings.RedeemDailyMaxAmount,
                RedeemDailyMaxChecks = localSettings.RedeemDailyMaxChecks,
                MaxRedeemPercentPerOrder = localSettings.MaxRedeemPercentPerOrder,
                MinOrderAmountForEarn = localSettings.MinOrderAmountForEarn,
                MinOrderAmountForRedeem = localSettings.MinOrderAmountForRedeem,
                LastSyncedAt = localSettings.LastSyncedAt
            },
            AllowedOrderTypes = allowedOrderTypes,
            AllowedPaymentMethodGuidIds = allowedPaymentMethods,
            ExcludedCategories = excludedCategories,
            ExcludedProducts = excludedProducts
        };
    }

    /// <summary>
    /// Replaces the local settings snapshot in one transaction: the cashback row is created or
    /// updated, and each of the four link tables is emptied and refilled. Nothing is committed
    /// until CommitAsync, and any exception rolls the whole set back, so a failure leaves the
    /// previous snapshot in place.
    /// </summary>
    private async Task SaveSettingsToDbAsync(LoyaltySettingsResponse externalSettings)
    {
        using var transaction = await _dbContext.Database.BeginTransactionAsync();

        try
        {
            var localSettings = await _dbContext.LoyaltyCashbackSettings.FirstOrDefaultAsync();
            // A null Setting leaves the existing cashback row as it is, including its
            // LastSyncedAt, while the lists below are still replaced.
            if (externalSettings.Setting != null)
            {
                if (localSettings == null)
                {
                    // The entity is added before its fields are set; EF Core reads the values at
                    // SaveChangesAsync, so the inserted row gets the copied fields.
                    localSettings = new LoyaltyCashbackSetting();
                    _dbContext.LoyaltyCashbackSettings.Add(localSettings);
                }

                localSettings.IsEnabled = externalSettings.Setting.IsEnabled;
                localSettings.EarnPercent = externalSettings.Setting.EarnPercent;
                localSettings.EarnUnlim = externalSettings.Setting.EarnUnlim;
                localSettings.EarnDailyMaxAmount = externalSettings.Setting.EarnDailyMaxAmount;
                localSettings.EarnDailyMaxChecks = externalSettings.Setting.EarnDailyMaxChecks;
                localSettings.RedeemUnlim = externalSettings.Setting.RedeemUnlim;
                localSettings.RedeemDailyMaxAmount = externalSettings.Setting.RedeemDailyMaxAmount;
                localSettings.RedeemDailyMaxChecks = externalSettings.Setting.RedeemDailyMaxChecks;
                localSettings.MaxRedeemPercentPerOrder = externalSettings.Setting.MaxRedeemPercentPerOrder;
                localSettings.MinOrderAmountForEarn = externalSettings.Setting.MinOrderAmountForEarn;
                localSettings.MinOrderAmountForRedeem = externalSettings.Setting.MinOrderAmountForRedeem;
                // Stores the local server time of this sync, not a time supplied by the provider.
                localSettings.LastSyncedAt = DateTime.Now;
            }

            // Sync related lists (clear and add)
            var existingOrderTypes = await _dbContext.LoyaltyAllowedOrderTypes.ToListAsync();
            // Removal runs on every sync, so a null list from the provider empties the table
            // instead of keeping old entries. For example, three stored order types and a null
            // AllowedOrderTypes leave zero rows.
            _dbContext.LoyaltyAllowedOrderTypes.RemoveRange(existingOrderTypes);
            if (externalSettings.AllowedOrderTypes != null)
            {
                // Values are copied as given, so a repeated order type in the provider list
                // produces repeated rows.
                foreach (var ot in externalSettings.AllowedOrderTypes)
                    _dbContext.LoyaltyAllowedOrderTypes.Add(new LoyaltyAllowedOrderType { OrderType = ot });
            }

            var existingPaymentMethods = await _dbContext.LoyaltyAllowedPaymentMethods.ToListAsync();
            _dbContext.LoyaltyAllowedPaymentMethods.RemoveRange(existingPaymentMethods);
            if (externalSettings.AllowedPaymentMethodGuidIds != null)
            {
                // Provider Guids are resolved to local PaymentMethods rows, and Guids with no
                // local match are dropped without a warning. Because the query returns each
                // matching row once, duplicate Guids add a single link. For example, A, A and B
                // with only A stored locally produce one link row, for A.
                var paymentMethods = await _dbContext.PaymentMethods
                    .Where(pm => externalSettings.AllowedPaymentMethodGuidIds.Contains(pm.GuidId))
                    .ToListAsync();
                foreach (var pm in paymentMethods)
                    _dbContext.LoyaltyAllowedPaymentMethods.Add(new LoyaltyAllowedPaymentMethod { PaymentMethodId = pm.Id });
            }

            var existingCategories = await _dbContext.LoyaltyExcludedCategories.ToListAsync();
            _dbContext.LoyaltyExcludedCategories.RemoveRange(existingCategories);
            if (externalSettings.ExcludedCategorySyncIds != null)
            {
                // Categories are matched on their nullable SyncId, so a category without a SyncId
                // cannot be excluded through sync, and unmatched provider ids are skipped.
                var categories = await _dbContext.ProductCategories
                    .Where(c => c.SyncId.HasValue && externalSettings.ExcludedCategorySyncIds.Contains(c.SyncId.Value))
                    .ToListAsync();
                foreach (var cat in categories)
                    _dbContext.LoyaltyExcludedCategories.Add(new LoyaltyExcludedCategory { CategoryId = cat.Id });
            }

            var existingProducts = await _dbContext.LoyaltyExcludedProducts.ToListAsync();
            _dbContext.LoyaltyExcludedProducts.RemoveRange(existingProducts);
            if (externalSettings.ExcludedProductSyncIds != null)
            {
                // Products follow the same SyncId matching rule as categories.
                var products = await _dbContext.Products
                    .Where(p => p.SyncId.HasValue && externalSettings.ExcludedProductSyncIds.Contains(p.SyncId.Value))
                    .ToListAsync();
                foreach (var prod in products)
                    _dbContext.LoyaltyExcludedProducts.Add(new LoyaltyExcludedProduct { ProductId = prod.Id });
            }

            // A single SaveChangesAsync sends all deletes, inserts and the settings update before
            // the commit.
            await _dbContext.SaveChangesAsync();
            await transaction.CommitAsync();
        }
        catch
        {
            // After the rollback the exception is rethrown to SyncLoyaltySettingsAsync, which logs
            // it.
            await transaction.RollbackAsync();
            throw;
        }
    }


    /// <summary>
    /// Asks the provider how much of a phone's balance can be used for an order, and stores
    /// nothing. The request carries local payment-method ids, which are translated to provider
    /// Guids before the call.
    /// </summary>
    public async Task<Result<CalculateRedeemResultDto>> CalculateRedeemAsync(CalculateRedeemRequestDto request, CancellationToken ct = default)
    {
        var localSettings = await _dbContext.LoyaltyCashbackSettings.FirstOrDefaultAsync(ct);
        // Only the IsEnabled flag of the local row is checked; the limits stored in that row are
        // not used by this method.
        if (localSettings == null || !localSettings.IsEnabled)
        {
            return Result<CalculateRedeemResultDto>.CreateFail("Loyalty is not enabled");
        }

        // Loads every payment method as an Id-to-GuidId dictionary, so each requested id can be
        // translated without further queries.
        var paymentMethods = await _dbContext.PaymentMethods
            .Select(t => new
            {
                t.GuidId,
                t.Id,
            }).ToDictionaryAsync(t => t.Id, t => t.GuidId, ct);

        // Select is lazy, so each lookup runs when methodsId is enumerated. An unknown id then
        // throws ArgumentException, which this method does not turn into a failed Result.
        var methodsId = request.PaymentMethodsId.Select(t =>
        {
            if (!paymentMethods.TryGetValue(t, out var methodId))
                throw new ArgumentException($"Payment method with id {t} not  found");
            return methodId;
        });

        var request2 = CalculateRedeemRequest.Create(request.Phone, request.OrderTotal, request.OrderType, methodsId);

        var apiResult = await _evnovikLoyaltyApiService.CalculateRedeemAsync(request2, ct);

        if (!apiResult.IsSuccess)
        {
            _logger.LogWarning("Evnovik redeem failed: {Error}", apiResult.Message);
            return IntegrationResultMapper.FromApiResult<CalculateRedeemResultDto>(apiResult);
        }

        var apiResultValue = apiResult.Value;

        return Result<CalculateRedeemResultDto>.CreateSuccess(new CalculateRedeemResultDto(
            CanRedeem: apiResultValue.CanRedeem,
            Balance: apiResultValue.Balance,
            MaxRedeemAmount: apiResultValue.MaxRedeemAmount,
            Reason: apiResultValue.Reason,
            RemainingDailyLimit: apiResultValue.RemainingDailyLimit,
            RemainingDailyChecks: apiResultValue.RemainingDailyChecks));
    }

    /// <summary>
    /// Spends points on an order directly at the provider and records a LoyaltyRedemption row on
    /// success. The guards run in order: loyalty must be enabled, no successful redemption may be
    /// stored for the order, and the order must have a SyncId. The provider is called only if all
    /// three pass.
    /// </summary>
    public async Task<Result<LoyaltyRedeemResult>> RedeemAsync(IOrderResponse order, decimal pointsToRedeem, CancellationToken ct = default)
    {
        var localSettings = await _dbContext.LoyaltyCashbackSettings.FirstOrDefaultAsync(ct);
        if (localSettings == null || !localSettings.IsEnabled)
        {
            return Result<LoyaltyRedeemResult>.CreateFail("Loyalty is not enabled");
        }

        // The order's SyncId identifies the order to the provider; a missing order and a null
        // SyncId both give null here.
        var orderGuidId = await _dbContext.Orders
            .Where(t => t.Id == order.OrderId)
            .Select(t => t.SyncId)
            .FirstOrDefaultAsync();

        var existingRedemption = await _dbContext.LoyaltyRedemptions
           .FirstOrDefaultAsync(r => r.OrderId == order.OrderId
                && r.Status == TelviDor.Domain.Enumerations.LoyaltyRedemptionStatus.Success, ct);

        // Only rows with Success status block a new redemption. This method stores a row only
        // after a successful provider call, so an earlier failed call leaves nothing behind and
        // does not block a retry.
        if (existingRedemption != null)
        {
            return Result<LoyaltyRedeemResult>.CreateFail(
                ErrorCode.LoyaltyOrderAlreadyRedeemed);
        }

        if (!orderGuidId.HasValue)
        {
            return Result<LoyaltyRedeemResult>.CreateFail("Order SyncId not found");
        }

        // Adds both discounts back onto Total before sending the sum as the order condition. For
        // example, Total 900, TotalDiscount 60 and LoyaltyDiscount 40 give 1000.
        var finalOrderTotal = order.Total + order.TotalDiscount + order.LoyaltyDiscount;

        // The key is built from the order's SyncId and the number of redemption rows already stored
        // for the order, so a retried request for the same order reuses the key until a row is stored.
        var priorRedemptions = await _dbContext.LoyaltyRedemptions.CountAsync(r => r.OrderId == order.OrderId, ct);
        // For example, SyncId g with no redemption rows for the order gives
        // "evnovik-redemption-order-g-0"; once one row exists, the count and the suffix become 1.
        var idempotencyKey =
            $"evnovik-redemption-order-{orderGuidId}-{priorRedemptions}";

        // The order type is sent as its integer enum value, and payments are sent as their GuidIds
        // rather than local ids.
        var orderCondition = new LoyaltyOrderRedeemCondition(
            finalOrderTotal,
            (int)order.OrderType,
            order.OrderPayments.Select(t => t.GuidId));

        var request = new RedeemRequest(
            idempotencyKey,
            order.CustomerPhoneNumber,
            pointsToRedeem,
            orderGuidId.Value,
            orderCondition);

        var apiResult = await _evnovikLoyaltyApiService.RedeemAsync(request, ct);

        // A failed call writes no local row, so the next attempt reuses the same idempotency key.
        if (!apiResult.IsSuccess)
        {
            _logger.LogWarning("Loyalty Redeem failed: {Error}", apiResult.Message);
            return IntegrationResultMapper.FromApiResult<LoyaltyRedeemResult>(apiResult);
        }

        var redeemResult = apiResult.Value;

        // The provider's decimal amounts are cast to int, which truncates toward zero, so 12.9
        // points redeemed is stored as 12. The result returned below keeps the decimal values.
        var redemption = new LoyaltyRedemption
        {
            OrderId = order.OrderId,

            ExternalRedemptionId = redeemResult.TransactionId.ToString(),

            ProviderType =
                TelviDor.Domain.Enumerations.LoyaltyProviderType.Evnovik,

            PointsRedeemed = (int)redeemResult.AmountRedeemed,
            RemainingBalance = (int)redeemResult.NewBalance,

            Status =
                TelviDor.Domain.Enumerations.LoyaltyRedemptionStatus.Success,

            IdempotencyKey = idempotencyKey,
            CreatedAt = DateTime.Now
        };

        _dbContext.LoyaltyRedemptions.Add(redemption);
        // The provider call has already succeeded at this point, and this row is what the
        // duplicate check above finds on the next call for the order.
        await _dbContext.SaveChangesAsync(ct);

        _logger.LogInformation(
            "Evnovik redemption completed. OrderId: {OrderId}, RedemptionId: {RedemptionId}, Points: {Points}",
            order.OrderId,
            redeemResult.TransactionId,
            redeemResult.AmountRedeemed);

        return Result<LoyaltyRedeemResult>.CreateSuccess(new LoyaltyRedeemResult
        {
            AmountRedeemed = redeemResult.AmountRedeemed,
            TransactionId = redeemResult.TransactionId,
            NewBalance = redeemResult.NewBalance
        });
    }

    /// <summary>
    /// Looks up a customer by phone at the provider and copies the fields into the local DTO;
    /// nothing is read from or written to the database.
    /// </summary>
    public async Task<Result<GetLoyaltyCustomerDto>> GetCustomer(
        string phone,
        CancellationToken ct = default)
    {
        var apiResult =
            await _evnovikLoyaltyApiService
                .GetCustomer(phone);

        if (!apiResult.IsSuccess)
        {
            return IntegrationResultMapper.FromApiResult<GetLoyaltyCustomerDto>(apiResult);
        }

        var customer = apiResult.Value;

        var dto = new GetLoyaltyCustomerDto(
            customer.CustomerId,
            customer.CustomerName,
            customer.CustomerPhoneNumber,
            customer.Balance,
            customer.TodayEarned,
            customer.TodayEarnedChecks,
            customer.TodayRedeemed,
            customer.TodayRedeemedChecks,
            customer.CardNumber);

        return Result<GetLoyaltyCustomerDto>.CreateSuccess(dto);
    }

    /// <summary>
    /// Uses the same mapping as GetCustomer, but forwards the Id, PhoneNumber and CardNumber from
    /// the request unchanged.
    /// </summary>
    public async Task<Result<GetLoyaltyCustomerDto>> LookupCustomer(
        LookupCustomerRequestDto dto,
        CancellationToken ct = default)
    {
        var request = new LookupRequest
        {
            Id = dto.Id,
            PhoneNumber = dto.PhoneNumber,
            CardNumber = dto.CardNumber
        };

        var apiResult = await _evnovikLoyaltyApiService.LookupCustomer(request);

        if (!apiResult.IsSuccess)
        {
            return IntegrationResultMapper.FromApiResult<GetLoyaltyCustomerDto>(apiResult);
        }

        var customer = apiResult.Value;

        var result = new GetLoyaltyCustomerDto(
            customer.CustomerId,
            customer.CustomerName,
            customer.CustomerPhoneNumber,
            customer.Balance,
            customer.TodayEarned,
            customer.TodayEarnedChecks,
            customer.TodayRedeemed,
            customer.TodayRedeemedChecks,
            customer.CardNumber);

        return Result<GetLoyaltyCustomerDto>.CreateSuccess(result);
    }

    /// <summary>
    /// Sends a reverse request for an order identified by its SyncId, not its local Id. Unlike
    /// RedeemAsync, it does not check local settings or update any stored redemption row.
    /// </summary>
    public async Task<Result<LoyaltyReverseResult>> Reverse(Guid orderSyncId)
    {
        var apiResult = await _evnovikLoyaltyApiService
            .Reverse(new LoyaltyRefundRequest { OrderSyncId = orderSyncId });

        if (!apiResult.IsSuccess)
        {
            return IntegrationResultMapper
                .FromApiResult<LoyaltyReverseResult>(apiResult);
        }

        return Result<LoyaltyReverseResult>
            .CreateSuccess(new LoyaltyReverseResult
            {
                TransactionId = apiResult.Value.TransactionId
            });
    }

    /// <summary>
    /// Asks the provider to hold points for an order and returns the HoldId and ExpiresAt.
    /// CommitAsync and RollbackAsync take that HoldId later. Nothing is stored locally, so the
    /// caller must keep the HoldId.
    /// </summary>
    public async Task<Result<LoyaltyHoldResultDto>> HoldAsync(IOrderResponse order, decimal pointsToRedeem, CancellationToken ct = default)
    {
        var localSettings = await _dbContext.LoyaltyCashbackSettings.FirstOrDefaultAsync(ct);
        if (localSettings == null || !localSettings.IsEnabled)
        {
            return Result<LoyaltyHoldResultDto>.CreateFail("Loyalty is not enabled");
        }

        var orderGuidId = await _dbContext.Orders
            .Where(t => t.Id == order.OrderId)
            .Select(t => t.SyncId)
            .FirstOrDefaultAsync(ct);

        if (!orderGuidId.HasValue)
        {
            return Result<LoyaltyHoldResultDto>.CreateFail("Order SyncId not found");
        }

        // Computes the same total as RedeemAsync: Total plus both discounts.
        var finalOrderTotal = order.Total + order.TotalDiscount + order.LoyaltyDiscount;

        // Uses LoyaltyOrderCondition rather than the redeem variant. No idempotency key is built,
        // so this method does not deduplicate repeated calls.
        var orderCondition = new LoyaltyOrderCondition(
            finalOrderTotal,
            (int)order.OrderType,
            order.OrderPayments.Select(t => t.GuidId));

        var holdRequest = new LoyaltyHoldRequest(
            order.CustomerPhoneNumber,
            pointsToRedeem,
            orderGuidId.Value,
            orderCondition);

        var apiResult = await _evnovikLoyaltyApiService.HoldAsync(holdRequest, ct);

        if (!apiResult.IsSuccess)
        {
            _logger.LogWarning("Loyalty Hold failed: {Error}", apiResult.Message);
            return IntegrationResultMapper.FromApiResult<LoyaltyHoldResultDto>(apiResult);
        }

        var holdData = apiResult.Value;

        _logger.LogInformation(
            "Loyalty Hold created. OrderId: {OrderId}, HoldId: {HoldId}, Points: {Points}, ExpiresAt: {ExpiresAt}",
            order.OrderId,
            holdData.HoldId,
            pointsToRedeem,
            holdData.ExpiresAt);

        return Result<LoyaltyHoldResultDto>.CreateSuccess(new LoyaltyHoldResultDto
        {
            HoldId = holdData.HoldId,
            ExpiresAt = holdData.ExpiresAt,
            AvailableBalance = holdData.AvailableBalance
        });
    }

    /// <summary>
    /// Commits a hold by its HoldId alone, with no local settings check and no redemption row. A
    /// commit made here is therefore not seen by RedeemAsync's duplicate check.
    /// </summary>
    public async Task<Result<LoyaltyCommitResultDto>> CommitAsync(Guid holdId, CancellationToken ct = default)
    {
        var commitRequest = new LoyaltyCommitRequest(holdId);
        var apiResult = await _evnovikLoyaltyApiService.CommitAsync(commitRequest, ct);

        if (!apiResult.IsSuccess)
        {
            _logger.LogWarning("Loyalty Commit failed for HoldId {HoldId}: {Error}", holdId, apiResult.Message);
            return IntegrationResultMapper.FromApiResult<LoyaltyCommitResultDto>(apiResult);
        }

        var commitData = apiResult.Value;

        _logger.LogInformation(
            "Loyalty Commit completed. HoldId: {HoldId}, TransactionId: {TransactionId}, AmountRedeemed: {Amount}",
            holdId,
            commitData.TransactionId,
            commitData.AmountRedeemed);

        return Result<LoyaltyCommitResultDto>.CreateSuccess(new LoyaltyCommitResultDto
        {
            TransactionId = commitData.TransactionId,
            AmountRedeemed = commitData.AmountRedeemed,
            NewBalance = commitData.NewBalance
        });
    }

    /// <summary>
    /// Releases a hold by its HoldId; like CommitAsync, it reads and writes no local data.
    /// </summary>
    public async Task<Result<LoyaltyRollbackResultDto>> RollbackAsync(Guid holdId, CancellationToken ct = default)
    {
        var rollbackRequest = new LoyaltyRollbackRequest(holdId);
        var apiResult = await _evnovikLoyaltyApiService.RollbackAsync(rollbackRequest, ct);

        if (!apiResult.IsSuccess)
        {
            _logger.LogWarning("Loyalty Rollback failed for HoldId {HoldId}: {Error}", holdId, apiResult.Message);
            return IntegrationResultMapper.FromApiResult<LoyaltyRollbackResultDto>(apiResult);
        }

        var rollbackData = apiResult.Value;

        _logger.LogInformation(
            "Loyalty Rollback completed. HoldId: {HoldId}, ReleasedPoints: {Points}",
            holdId,
            rollbackData.ReleasedPoints);

        return Result<LoyaltyRollbackResultDto>.CreateSuccess(new LoyaltyRollbackResultDto
        {
            ReleasedPoints = rollbackData.ReleasedPoints,
            AvailableBalance = rollbackData.AvailableBalance
        });
    }

    /// <summary>
    /// Binds a card number to the customer with this phone at the provider. The PreviousCardNumber
    /// in the response is logged and returned alongside the new card number.
    /// </summary>
    public async Task<Result<LoyaltyBindCardResultDto>> BindCardAsync(string phone, string cardNumber, CancellationToken ct = default)
    {
        var bindRequest = new LoyaltyBindCardRequest(phone, cardNumber);
        var apiResult = await _evnovikLoyaltyApiService.BindCardAsync(bindRequest, ct);

        if (!apiResult.IsSuccess)
        {
            _logger.LogWarning("Loyalty BindCard failed for phone {Phone}: {Error}", phone, apiResult.Message);
            return IntegrationResultMapper.FromApiResult<LoyaltyBindCardResultDto>(apiResult);
        }

        var bindData = apiResult.Value;

        _logger.LogInformation(
            "Loyalty BindCard completed. Phone: {Phone}, CardNumber: {CardNumber}, PreviousCard: {PreviousCard}",
            phone,
            bindData.CardNumber,
            bindData.PreviousCardNumber);

        return Result<LoyaltyBindCardResultDto>.CreateSuccess(new LoyaltyBindCardResultDto
        {
            CustomerId = bindData.CustomerId,
            Phone = bindData.Phone,
            CardNumber = bindData.CardNumber,
            PreviousCardNumber = bindData.PreviousCardNumber
        });
    }
}
