/*
 * Routes the desktop's loyalty requests to ILoyaltyService. The two settings endpoints return the
 * DTO as is, and every other action turns the service Result into 200 or 400, with that Result as
 * the body.
 */
using System.Threading;
using System.Threading.Tasks;
using Evnovik.Integration.EvnovikLoyalty.Models;
using TelviDor.Shared.DTO;
using TelviDor.Shared.DTO.Loyalty;
using TelviDor.WebApi.Services.Loyalty;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// Evnovik loyalty for the desktop: the settings kept here, their sync from the cloud, and the
    /// customer, redeem and card calls handed to the loyalty service.
    /// </summary>
    public class LoyaltyController : BaseController
    {
        private readonly ILoyaltyService _loyaltyService;

        public LoyaltyController(ILoyaltyService loyaltyService)
        {
            _loyaltyService = loyaltyService;
        }

        [HttpGet("settings")]
        public Task<LoyaltySettingsDto> GetSettings()
        {
            return _loyaltyService.GetLoyaltySettingsAsync();
        }

        [HttpPost("sync")]
        public Task<LoyaltySettingsDto> SyncSettings()
        {
            return _loyaltyService.SyncLoyaltySettingsAsync();
        }

        [HttpPost("calculate-redeem")]
        public async Task<IActionResult> CalculateRedeem([FromBody] CalculateRedeemRequestDto request, CancellationToken ct = default)
        {
            // ASP.NET Core binds this token to request abort, so a client that disconnects can
            // cancel the service call.
            var result = await _loyaltyService.CalculateRedeemAsync(request, ct);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpGet("customer")]
        public async Task<IActionResult> GetCustomer(string phone)
        {
            // phone is a simple parameter without a source attribute, so it is read from the query
            // string.
            var result = await _loyaltyService.GetCustomer(phone);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpPost("lookup")]
        public async Task<IActionResult> Lookup([FromBody] LookupCustomerRequestDto request)
        {
            // Lookup takes its criteria from the JSON body, unlike GetCustomer.
            var result = await _loyaltyService.LookupCustomer(request);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpPost("bind-card")]
        public async Task<IActionResult> BindCard([FromBody] LoyaltyBindCardRequest request)
        {
            // Only Phone and CardNumber are passed on from the request body.
            var result = await _loyaltyService.BindCardAsync(request.Phone, request.CardNumber);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }
    }
}
