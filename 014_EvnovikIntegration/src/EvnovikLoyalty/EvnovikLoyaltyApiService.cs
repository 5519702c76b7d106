/*
 * Wraps the loyalty HTTP API. Each public method sends one request to a fixed relative path
 * through the base class's GetAsync or PostAsync and turns the reply into an ApiResult. Replies
 * other than settings arrive inside an EvnovikLoyaltyApiResult envelope, so they are checked
 * twice. A failed call is passed on with its own error codes and HTTP status. A call that worked
 * but whose envelope reports failure becomes a BadRequest carrying the server's ErrorCode and
 * Error. HoldAsync returns a HoldId, and the commit and rollback requests carry only that id.
 */
using Evnovik.Integration.EvnovikLoyalty.Models;
using System.Net.Http.Json;

namespace Evnovik.Integration.EvnovikLoyalty;

internal class EvnovikLoyaltyApiService : GenericApiClient, IEvnovikLoyaltyApiService
{
    private const string LookupEndpoint = "api/v1/desktop/loyalty/lookup";

    private const string RedemptionsEndpoint = "api/v1/desktop/loyalty/redeem";
    
    private const string RefundEndpoint = "api/v1/desktop/loyalty/refund";

    private const string SettingEndpoint = "api/v1/desktop/loyalty/settings";

    private const string CalculateRedeemEndpoint = "api/v1/desktop/loyalty/calculate-redeem";
    
    private const string GetCustomerEndpount = "api/v1/desktop/loyalty/customer";
    
    private const string HoldEndpoint = "api/v1/desktop/loyalty/hold";
    
    private const string CommitEndpoint = "api/v1/desktop/loyalty/commit";
    
    private const string RollbackEndpoint = "api/v1/desktop/loyalty/rollback";
    
    private const string BindCardEndpoint = "api/v1/desktop/loyalty/bind-card";

    /// <summary>
    /// The factory and the client name WebEvnovik go to the base class, and this class keeps no
    /// state of its own beyond the constant paths.
    /// </summary>
    public EvnovikLoyaltyApiService(IHttpClientFactory clientFactory) : base(clientFactory, "WebEvnovik")
    {
    }

    /// <summary>
    /// Asks what an order could redeem before anything is held, and returns CanRedeem,
    /// MaxRedeemAmount and the remaining daily limits unchanged on success.
    /// </summary>
    public async Task<ApiResult<CalculateRedeemResult>> CalculateRedeemAsync(CalculateRedeemRequest request, CancellationToken ct = default)
    {
        var apiCallResult = await PostAsync<EvnovikLoyaltyApiResult<CalculateRedeemResult>, CalculateRedeemRequest>(CalculateRedeemEndpoint, request, ct);

        // This is a transport-level failure: the base result's error kind, code, message and HTTP
        // status are passed on unchanged, and no envelope is read.
        if(!apiCallResult.IsSuccess)
            return ApiResult<CalculateRedeemResult>.Fail(apiCallResult.ApiErrorCode, apiCallResult.ErrorCode, apiCallResult.Message, apiCallResult.HttpStatusCode);
        
        // Value is treated as non-null once IsSuccess holds; the ! only silences the compiler and
        // adds no runtime check.
        var evnoVikApiResult = apiCallResult.Value!;
        
        // This is an envelope-level failure: the HTTP call worked but the server refused. The kind
        // is always BadRequest and no HTTP status is attached, so Success false with ErrorCode 5
        // gives Fail(BadRequest, 5, Error).
        if (!evnoVikApiResult.Success)
            return ApiResult<CalculateRedeemResult>.Fail(ApiErrorCode.BadRequest, evnoVikApiResult.ErrorCode, evnoVikApiResult.Error);

        // A successful envelope is unwrapped, so callers see only the inner value and never the
        // envelope.
        return ApiResult<CalculateRedeemResult>.Success(evnoVikApiResult.Value!);
    }

    public async Task<ApiResult<LoyaltyCustomerDto>> GetCustomer(string phone, CancellationToken ct = default)
    {
      // A null phone becomes an empty query value. The phone is percent-escaped, so +7 900 is sent
      // as %2B7%20900 and the + is not read as a space.
      var apiCallResult = await GetAsync<EvnovikLoyaltyApiResult<LoyaltyCustomerDto>>($"{GetCustomerEndpount}?phone={Uri.EscapeDataString(phone ?? string.Empty)}", ct);

      if (!apiCallResult.IsSuccess)
          return ApiResult<LoyaltyCustomerDto>.Fail(apiCallResult.ApiErrorCode, apiCallResult.ErrorCode, apiCallResult.Message, apiCallResult.HttpStatusCode);
        
      var evnoVikApiResult = apiCallResult.Value!;
        
      if (!evnoVikApiResult.Success)
          return ApiResult<LoyaltyCustomerDto>.Fail(ApiErrorCode.BadRequest, evnoVikApiResult.ErrorCode, evnoVikApiResult.Error);

      return ApiResult<LoyaltyCustomerDto>.Success(evnoVikApiResult.Value!);
    }
    
    /// <summary>
    /// Unlike the other methods, the settings reply is read directly as LoyaltySettingsResponse. It
    /// has no envelope and no second success check, and the call takes no cancellation token.
    /// </summary>
    public async Task<ApiResult<LoyaltySettingsResponse>> GetLoyaltySettings()
    {
       return await GetAsync<LoyaltySettingsResponse>(SettingEndpoint);
    }

    /// <summary>
    /// Sends whichever of Id, PhoneNumber or CardNumber the request holds, and applies the same
    /// two-level check as CalculateRedeemAsync.
    /// </summary>
    public async Task<ApiResult<LoyaltyCustomerDto>> LookupCustomer(LookupRequest request, CancellationToken ct = default)
    {
       
        var apiCallResult = await PostAsync<EvnovikLoyaltyApiResult<LoyaltyCustomerDto>, LookupRequest>(LookupEndpoint, request, ct);

        if(!apiCallResult.IsSuccess)
            return ApiResult<LoyaltyCustomerDto>.Fail(apiCallResult.ApiErrorCode, apiCallResult.ErrorCode, apiCallResult.Message, apiCallResult.HttpStatusCode);
        
        var evnoVikApiResult = apiCallResult.Value!;
        
        if (!evnoVikApiResult.Success)
            return ApiResult<LoyaltyCustomerDto>.Fail(ApiErrorCode.BadRequest, evnoVikApiResult.ErrorCode, evnoVikApiResult.Error);

        return ApiResult<LoyaltyCustomerDto>.Success(evnoVikApiResult.Value!);
    }

    /// <summary>
    /// Redeems in a single call, separate from the hold, commit and rollback sequence below.
    /// </summary>
    public async Task<ApiResult<LoyaltyRedeemResult>> RedeemAsync(RedeemRequest request, CancellationToken ct = default)
    {
        var apiCallResult = await PostAsync<EvnovikLoyaltyApiResult<LoyaltyRedeemResult>, RedeemRequest>(RedemptionsEndpoint, request, ct);

        if(!apiCallResult.IsSuccess)
            return ApiResult<LoyaltyRedeemResult>.Fail(apiCallResult.ApiErrorCode, apiCallResult.ErrorCode, apiCallResult.Message, apiCallResult.HttpStatusCode);
        
        var evnoVikApiResult = apiCallResult.Value!;
        
        if (!evnoVikApiResult.Success)
            return ApiResult<LoyaltyRedeemResult>.Fail(ApiErrorCode.BadRequest, evnoVikApiResult.ErrorCode, evnoVikApiResult.Error);

        return ApiResult<LoyaltyRedeemResult>.Success(evnoVikApiResult.Value!);
    }

    public async Task<ApiResult<LoyaltyReverseResult>> Reverse(LoyaltyRefundRequest loyaltyRefundRequest, CancellationToken ct = default)
    {
        var apiCallResult = await PostAsync<EvnovikLoyaltyApiResult<LoyaltyReverseResult>, LoyaltyRefundRequest>(RefundEndpoint, loyaltyRefundRequest, ct);

        if(!apiCallResult.IsSuccess)
            return ApiResult<LoyaltyReverseResult>.Fail(apiCallResult.ApiErrorCode, apiCallResult.ErrorCode, apiCallResult.Message, apiCallResult.HttpStatusCode);
        
        var evnoVikApiResult = apiCallResult.Value!;
        
        if (!evnoVikApiResult.Success)
            return ApiResult<LoyaltyReverseResult>.Fail(ApiErrorCode.BadRequest, evnoVikApiResult.ErrorCode, evnoVikApiResult.Error);

        return ApiResult<LoyaltyReverseResult>.Success(evnoVikApiResult.Value!);
    }

    /// <summary>
    /// Reserves points for the order named by OrderSyncId. The returned HoldId is what CommitAsync
    /// or RollbackAsync later need, and ExpiresAt is passed through as sent.
    /// </summary>
    public async Task<ApiResult<LoyaltyHoldResult>> HoldAsync(LoyaltyHoldRequest request, CancellationToken ct = default)
    {
        var apiCallResult = await PostAsync<EvnovikLoyaltyApiResult<LoyaltyHoldResult>, LoyaltyHoldRequest>(HoldEndpoint, request, ct);

        if (!apiCallResult.IsSuccess)
            return ApiResult<LoyaltyHoldResult>.Fail(apiCallResult.ApiErrorCode, apiCallResult.ErrorCode, apiCallResult.Message, apiCallResult.HttpStatusCode);

        var apiResult = apiCallResult.Value!;

        if (!apiResult.Success)
            return ApiResult<LoyaltyHoldResult>.Fail(ApiErrorCode.BadRequest, apiResult.ErrorCode, apiResult.Error);

        return ApiResult<LoyaltyHoldResult>.Success(apiResult.Value!);
    }

    /// <summary>
    /// Turns a hold into a redemption using only its HoldId. The result reports the amount taken
    /// and the new balance.
    /// </summary>
    public async Task<ApiResult<LoyaltyCommitResult>> CommitAsync(LoyaltyCommitRequest request, CancellationToken ct = default)
    {
        var apiCallResult = await PostAsync<EvnovikLoyaltyApiResult<LoyaltyCommitResult>, LoyaltyCommitRequest>(CommitEndpoint, request, ct);

        if (!apiCallResult.IsSuccess)
            return ApiResult<LoyaltyCommitResult>.Fail(apiCallResult.ApiErrorCode, apiCallResult.ErrorCode, apiCallResult.Message, apiCallResult.HttpStatusCode);

        var apiResult = apiCallResult.Value!;

        if (!apiResult.Success)
            return ApiResult<LoyaltyCommitResult>.Fail(ApiErrorCode.BadRequest, apiResult.ErrorCode, apiResult.Error);

        return ApiResult<LoyaltyCommitResult>.Success(apiResult.Value!);
    }

    /// <summary>
    /// Releases a hold by its HoldId instead of committing it, with the same two-level error
    /// mapping.
    /// </summary>
    public async Task<ApiResult<LoyaltyRollbackResult>> RollbackAsync(LoyaltyRollbackRequest request, CancellationToken ct = default)
    {
        var apiCallResult = await PostAsync<EvnovikLoyaltyApiResult<LoyaltyRollbackResult>, LoyaltyRollbackRequest>(RollbackEndpoint, request, ct);

        if (!apiCallResult.IsSuccess)
            return ApiResult<LoyaltyRollbackResult>.Fail(apiCallResult.ApiErrorCode, apiCallResult.ErrorCode, apiCallResult.Message, apiCallResult.HttpStatusCode);

        var apiResult = apiCallResult.Value!;

        if (!apiResult.Success)
            return ApiResult<LoyaltyRollbackResult>.Fail(ApiErrorCode.BadRequest, apiResult.ErrorCode, apiResult.Error);

        return ApiResult<LoyaltyRollbackResult>.Success(apiResult.Value!);
    }

    /// <summary>
    /// Posts to the bind-card path, with failures mapped the same way as the other calls.
    /// </summary>
    public async Task<ApiResult<LoyaltyBindCardResult>> BindCardAsync(LoyaltyBindCardRequest request, CancellationToken ct = default)
    {
        var apiCallResult = await PostAsync<EvnovikLoyaltyApiResult<LoyaltyBindCardResult>, LoyaltyBindCardRequest>(BindCardEndpoint, request, ct);

        if (!apiCallResult.IsSuccess)
            return ApiResult<LoyaltyBindCardResult>.Fail(apiCallResult.ApiErrorCode, apiCallResult.ErrorCode, apiCallResult.Message, apiCallResult.HttpStatusCode);

        var evnoVikApiResult = apiCallResult.Value!;

        if (!evnoVikApiResult.Success)
            return ApiResult<LoyaltyBindCardResult>.Fail(ApiErrorCode.BadRequest, evnoVikApiResult.ErrorCode, evnoVikApiResult.Error);

        return ApiResult<LoyaltyBindCardResult>.Success(evnoVikApiResult.Value!);
    }
}
