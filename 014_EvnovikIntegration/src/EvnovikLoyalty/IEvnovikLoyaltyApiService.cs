/*
 * Declares the calls made to the loyalty service, and each one returns its payload wrapped in an
 * ApiResult. It offers a one-step RedeemAsync alongside a separate HoldAsync, CommitAsync and
 * RollbackAsync set. It also covers settings, redeem calculation, customer fetch and lookup,
 * reverse, and card binding.
 */
using Evnovik.Integration.EvnovikLoyalty.Models;

namespace Evnovik.Integration.EvnovikLoyalty;

public interface IEvnovikLoyaltyApiService
{
    /// <summary>
    /// This is the only call without a CancellationToken, so a caller cannot cancel a settings
    /// fetch.
    /// </summary>
    Task<ApiResult<LoyaltySettingsResponse>> GetLoyaltySettings();
    Task<ApiResult<CalculateRedeemResult>> CalculateRedeemAsync(CalculateRedeemRequest request, CancellationToken ct = default);
    Task<ApiResult<LoyaltyCustomerDto>> GetCustomer(string phone, CancellationToken ct = default);
    Task<ApiResult<LoyaltyCustomerDto>> LookupCustomer(LookupRequest request, CancellationToken ct = default);
    Task<ApiResult<LoyaltyRedeemResult>> RedeemAsync(RedeemRequest request, CancellationToken ct = default);
    Task<ApiResult<LoyaltyReverseResult>> Reverse(LoyaltyRefundRequest loyaltyRefundRequest, CancellationToken ct = default);
    Task<ApiResult<LoyaltyHoldResult>> HoldAsync(LoyaltyHoldRequest request, CancellationToken ct = default);
    Task<ApiResult<LoyaltyCommitResult>> CommitAsync(LoyaltyCommitRequest request, CancellationToken ct = default);
    Task<ApiResult<LoyaltyRollbackResult>> RollbackAsync(LoyaltyRollbackRequest request, CancellationToken ct = default);
    Task<ApiResult<LoyaltyBindCardResult>> BindCardAsync(LoyaltyBindCardRequest request, CancellationToken ct = default);
}
