using Evnovik.Integration.EvnovikLoyalty.Models;
using Telvidor.Application.Contract.Models;
using TelviDor.Shared.DTO;
using TelviDor.Shared.DTO.Loyalty;
using TelviDor.Shared.Responses;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Loyalty;

/// <summary>
/// Evnovik loyalty: settings, customer lookup, redeem / hold / commit / rollback of points and
/// card binding.
/// </summary>
public interface ILoyaltyService
{
    Task<LoyaltySettingsDto> SyncLoyaltySettingsAsync();
    Task<LoyaltySettingsDto> GetLoyaltySettingsAsync();
    Task<Result<CalculateRedeemResultDto>> CalculateRedeemAsync(CalculateRedeemRequestDto request, CancellationToken ct = default);
    Task<Result<LoyaltyRedeemResult>> RedeemAsync(IOrderResponse order, decimal pointsToRedeem, CancellationToken ct = default);
    Task<Result<GetLoyaltyCustomerDto>> GetCustomer(string phone, CancellationToken ct = default);
    Task<Result<GetLoyaltyCustomerDto>> LookupCustomer(LookupCustomerRequestDto dto, CancellationToken ct = default);
    Task<Result<LoyaltyReverseResult>> Reverse(Guid orderSyncId);
    Task<Result<LoyaltyHoldResultDto>> HoldAsync(IOrderResponse order, decimal pointsToRedeem, CancellationToken ct = default);
    Task<Result<LoyaltyCommitResultDto>> CommitAsync(Guid holdId, CancellationToken ct = default);
    Task<Result<LoyaltyRollbackResultDto>> RollbackAsync(Guid holdId, CancellationToken ct = default);
    Task<Result<LoyaltyBindCardResultDto>> BindCardAsync(string phone, string cardNumber, CancellationToken ct = default);
}
