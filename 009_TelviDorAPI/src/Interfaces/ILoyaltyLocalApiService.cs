/*
 * Declares loyalty operations: reading and syncing settings, redeem calculation, customer lookup
 * by phone or by request, and card binding. Only CalculateRedeemAsync takes a CancellationToken,
 * which defaults to none, so callers can cancel that call.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.DTO.Loyalty;
using TelviDor.Shared.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ILoyaltyLocalApiService
    {
        Task<LoyaltySettingsDto> GetLoyaltySettings();
        Task<LoyaltySettingsDto> SyncLoyaltySettings();
        Task<Result<CalculateRedeemResultDto>> CalculateRedeemAsync(
        CalculateRedeemRequestDto request, CancellationToken ct = default);
        Task<Result<GetLoyaltyCustomerDto>> GetLoyaltyCustomer(string phone);
        Task<Result<GetLoyaltyCustomerDto>> LookupCustomer(LookupCustomerRequestDto lookupCustomerRequestDto);
        Task<Result<BindCardResultDto>> BindCardAsync(BindCardRequestDto request);
    }
}
