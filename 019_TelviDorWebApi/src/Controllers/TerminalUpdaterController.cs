/*
 * Lets terminals ask for the newest desktop patch and the newest updater and report how far their
 * update has got, and lets a caller push an update to all terminals. Both check endpoints first
 * make sure the latest file is downloaded on the server, then answer with its version and client
 * URL. They answer BadRequest when nothing is available. A reported stage of RebootRequested is
 * passed on to the panel only after the terminal service has accepted it.
 */
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    public class TerminalUpdaterController: BaseController
    {
        private readonly ITerminalService _terminalService;
        private readonly ITerminalUpdater _terminalUpdater;
        private readonly IPanelUpdaterSyncService _panelUpdaterSyncService;
        private readonly ILogger<TerminalController> _logger;

        public TerminalUpdaterController(
            ITerminalService terminalService,
            ITerminalUpdater terminalUpdater,
            IPanelUpdaterSyncService panelUpdaterSyncService,
            ILogger<TerminalController> logger)
        {
            _terminalService = terminalService;
            _terminalUpdater = terminalUpdater;
            _panelUpdaterSyncService = panelUpdaterSyncService;
            _logger = logger;
        }

        [HttpGet("check")]
        // A KDS is a terminal in KDS mode (Terminal.IsKDS) of the same desktop program, so it takes
        // the same patch.
        [HttpGet("kds/check")]
        public async Task<IActionResult> DownloadUpdate()
        {
            try
            {
                // Makes sure the newest patch is present locally. Null means none could be
                // obtained, and the caller then sees No updates.
                var lastPatch = await _terminalUpdater.EnsureLastPatchDownloadedAsync();

                if (lastPatch == null)
                {
                    return BadRequest(Result.CreateFail("No updates"));
                }

                var terminalPatchInfo = Result<ClientPatchLoadedInfo>.CreateSuccess(new ClientPatchLoadedInfo
                {
                    Version = lastPatch.Version,
                    Url = lastPatch.UrlForClient,
                });
                return Ok(terminalPatchInfo);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "Error downloading update for terminal");
                // Any exception during the download or lookup becomes a logged 500 with a fixed
                // message, so the exception details are not sent to the terminal.
                return StatusCode(500, "Failed to download update");
            }
        }

        [HttpGet("updater/check")]
        public async Task<IActionResult> CheckUpdater([FromQuery] string currentVersion)
        {
            try
            {
                // Same flow as the patch check, but run through the panel updater sync service.
                var lastUpdater = await _panelUpdaterSyncService.EnsureLatestUpdaterDownloadedAsync();

                if (lastUpdater == null)
                {
                    return BadRequest(Result.CreateFail("No updates"));
                }

                var updaterInfo = Result<ClientPatchLoadedInfo>.CreateSuccess(new ClientPatchLoadedInfo
                {
                    Version = lastUpdater.Version,
                    Url = lastUpdater.UrlForClient,
                });
                return Ok(updaterInfo);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "Error downloading update for terminal");
                return StatusCode(500, "Failed to download update");
            }
        }

        /// <summary>
        /// When the service rejects the stage, the failure is logged with its error code and
        /// returned as a BadRequest carrying the whole result.
        /// </summary>
        [HttpPut("report-updated")]
        public async Task<IActionResult> UpdateTerminalStage(TerminalUpdateStageRequest terminalUpdateStageRequest)
        {
            // The terminal is identified by the token that GetTerminalToken returns, not by a
            // field in the request body.
            var terminalToken = GetTerminalToken();
            _logger.LogInformation("Запрос на изменение статуса обновления для терминала {Terminal} Статус: {Stage}", terminalToken, terminalUpdateStageRequest.Stage);
            var result = await _terminalService.UpdateStage(terminalUpdateStageRequest, terminalToken);

            if (!result.IsSuccess)
            {
                _logger.LogWarning("Error while update terminal stage for terminal {Terminal} errroCode:{ErrorCode}",  terminalToken, result.ErrorCode);
                return BadRequest(result);
            }

            // Only a RebootRequested stage that was recorded successfully notifies the panel,
            // which receives the request's EvnovikId and PatchId.
            if (terminalUpdateStageRequest.Stage == Domain.Entities.TerminalUpdateStage.RebootRequested)
            {
                await _terminalUpdater.NotifyPanelTerminalUpdated(terminalUpdateStageRequest.EvnovikId, terminalUpdateStageRequest.PatchId);
            }

            return Ok(Result.Success);
        }

        [HttpPost("batch-update")]
        public async Task<IActionResult> UpdateTerminalStage()
        {
            _logger.LogInformation("Запрос на обноление всех терминалов (Попытка скачать последнюю версию)");

            _logger.LogInformation("Попытка скачать последнюю версию");
            // The download comes first. If it yields nothing, the request stops with an empty
            // BadRequest and no terminal is notified.
            var lastPatch = await _terminalUpdater.EnsureLastPatchDownloadedAsync();

            if (lastPatch == null)
            {
                _logger.LogInformation("Что то пошло не так при попоытке скачать последнюю версию приложения");
                return BadRequest();
            }

            _logger.LogInformation("Новая версия скачалась\nПопытка оповещение терминалов о новой версии");

            // Reached only when a patch is available; the updater does the notifying itself.
            await _terminalUpdater.RequestUpdateForTerminalsAsync();

            return Ok(Result.Success);
        }
    }
}
