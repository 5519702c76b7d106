/*
 * Exposes Tilla loyalty operations and the setting that turns them on or off. Lookup, redeem,
 * reverse and the enabled check go through the loyalty manager. The settings endpoints read and
 * write the TillaSettings table directly through the database context and treat its first row as
 * the one settings record.
 */
using System;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models.Loyalty;
using Telvidor.Application.Contract.Services.Loyalty;
using TelviDor.Domain.Entities.Loyalty;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Models.Tilla;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class TillaController : BaseController
    {
        private readonly ILoyaltyManager _loyaltyManager;
        private readonly TelviDorDbContext _dbContext;

        public TillaController(
            ILoyaltyManager loyaltyManager,
            TelviDorDbContext dbContext)
        {
            _loyaltyManager = loyaltyManager;
            _dbContext = dbContext;
        }

        [HttpPost("lookup")]
        public async Task<IActionResult> Lookup([FromBody] TillaLookupRequestDto request)
        {
            var result = await _loyaltyManager.LookupAsync(request.QrData, request.CustomerCode);
            if (!result.IsSuccess)
            {
                // Lookup returns the full result on both paths, unlike Redeem.
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpPost("redeem")]
        public async Task<IActionResult> Redeem([FromBody] TillaRedeemRequestDto request)
        {
            var result = await _loyaltyManager.RedeemAsync(request.OrderId, request.QrData, request.CustomerCode, request.Points);
            if (!result.IsSuccess)
            {
                // On failure only the message and error code are returned, and on success only the
                // result's value.
                return BadRequest(new { result.Message, result.ErrorCode });
            }

            return Ok(result.Value);
        }

        [HttpPost("reverse/{orderId}")]
        public async Task<IActionResult> Reverse(int orderId, [FromBody] TillaReverseRequestDto request)
        {
            // The body may be absent, in which case the null-conditional passes a null reason to
            // the manager.
            var result = await _loyaltyManager.ReverseRedemptionAsync(orderId, request?.Reason);
            if (!result.IsSuccess)
            {
                return BadRequest(new { result.Message, result.ErrorCode });
            }

            // Success returns an empty 200 rather than a Result body.
            return Ok();
        }

        [HttpGet("enabled")]
        public async Task<IActionResult> IsEnabled()
        {
            var isEnabled = await _loyaltyManager.IsLoyaltyEnabledAsync();
            return Ok(new { isEnabled });
        }

        [HttpGet("settings")]
        public async Task<IActionResult> GetSettings()
        {
            // If no settings row exists yet, Tilla is reported as disabled.
            var settings = await _dbContext.TillaSettings.FirstOrDefaultAsync();
            return Ok(new TillaSettingsResponseDto
            {
                IsEnabled = settings?.IsEnabled ?? false
            });
        }

        [HttpPost("settings")]
        public async Task<IActionResult> SaveSettings([FromBody] TillaSettingsSaveDto request)
        {
            var settings = await _dbContext.TillaSettings.FirstOrDefaultAsync();
            // The first save creates the row. Add is needed so that SaveChangesAsync tracks the
            // new entity and inserts it.
            if (settings == null)
            {
                settings = new TillaSetting();
                _dbContext.TillaSettings.Add(settings);
            }

            // Whether existing or new, the one row gets the requested flag, and later saves update
            // that same row.
            settings.IsEnabled = request.IsEnabled;

            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }
    }
}
