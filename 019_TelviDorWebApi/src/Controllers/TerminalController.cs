/*
 * Serves the terminal list and terminal registration over HTTP and leaves storage to the terminal
 * service. The container endpoint combines that list with per-kind device limits from
 * DeviceManager and with counts of recently seen terminals. A caller therefore gets each limit
 * next to how many terminals of that kind are online now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    public class TerminalController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ITerminalService _terminalService;
        private readonly DeviceManager _deviceManager;

        public TerminalController(
            TelviDorDbContext dbContext,
            ITerminalService terminalService,
            DeviceManager deviceManager)
        {
            _dbContext = dbContext;
            _terminalService = terminalService;
            _deviceManager = deviceManager;
        }
        [HttpGet("all")]
        public async Task<List<GetTerminalDto>> GetTerminals()
        {
            var result = await _terminalService.GetTerminals();
            return result;
        }

        /// <summary>
        /// Терминалы + лимиты по типу устройства.
        /// </summary>
        [HttpGet("container")]
        public async Task<GetTerminalContainerDto> GetTerminalsV2()
        {
            var terminals = await _terminalService.GetTerminals();

            // KDS terminals share the Windows OS family and differ only by the isKDS flag, so
            // three limit lookups cover the three kinds.
            var limitMobile = await _deviceManager.GetDeviceLimit(OSFamily.Mobile, isKDS: false);
            var limitWindows = await _deviceManager.GetDeviceLimit(OSFamily.Windows, isKDS: false);
            var limitKds = await _deviceManager.GetDeviceLimit(OSFamily.Windows, isKDS: true);

            // A terminal counts as online only if it has a connection id and was active within the
            // last 60 seconds of local server time. For example, one last active 30 seconds ago
            // counts, and one last active 61 seconds ago does not.
            var staleCutoff = DateTime.Now.AddSeconds(-60);
            // A deferred query over the in-memory list, run again by each Count below.
            var onlineForLimits = terminals
                .Where(t => !string.IsNullOrWhiteSpace(t.ConnectionId) && t.LastActiveAt > staleCutoff);

            // Windows terminals are split by UsingKDS, so each online Windows terminal is counted
            // in exactly one of the KDS or Windows totals.
            var availableKds = onlineForLimits
                .Count(t => t.DeviceType == TerminalDeviceType.Windows && t.UsingKDS);
            var availableWindows = onlineForLimits
                .Count(t => t.DeviceType == TerminalDeviceType.Windows && !t.UsingKDS);
            var availableMobile = onlineForLimits
                .Count(t => t.DeviceType == TerminalDeviceType.Mobile);

            return new GetTerminalContainerDto
            {
                Terminals = terminals,
                KDS = new TerminalLimitDto(limitKds, availableKds),
                Mobile = new TerminalLimitDto(limitMobile, availableMobile),
                Windows = new TerminalLimitDto(limitWindows, availableWindows),
            };
        }

        [HttpPut]
        public async Task<IActionResult> Update(Terminal terminal)
        {
            await _terminalService.Update(terminal);
            return Ok(Result.Success);
        }

        [HttpPost("register-or-update")]
        public async Task<IActionResult> RegisterOrUpdate(TerminalInfoDto terminalInfoDto)
        {
            await _terminalService.RegisterOrUpdate(terminalInfoDto);
            return Ok(Result.Success);
        }
    }
}
