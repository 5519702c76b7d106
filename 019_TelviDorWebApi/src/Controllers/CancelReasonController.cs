/*
 * Exposes cancel reasons over HTTP: listing returns the service's data as is, while create, update
 * and delete call the cancel reason service and then broadcast "RELOAD_CANCEL_REASONS" to every
 * connected SignalR client so they refetch. Synchronization fetches the reasons from the
 * synchronization API, passes them to the websocket CRUD service to apply, broadcasts the same
 * reload message and maps the outcome to an HTTP status.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.WebApi.Hubs;
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class CancelReasonController : BaseController
    {
        private readonly ISynchronizationApiClient _synchronizationApiClient;
        private readonly ICancelReasonService _deleteReasonService;
        private readonly IWebsocketCRUDService _websocketCRUDService;
        private readonly IHubContext<CommonHub> _hubContext;

        public CancelReasonController(ISynchronizationApiClient synchronizationApiClient, ICancelReasonService deleteReasonService, IWebsocketCRUDService websocketCRUDService, IHubContext<CommonHub> hubContext)
        {
            _synchronizationApiClient = synchronizationApiClient;
            _deleteReasonService = deleteReasonService;
            _websocketCRUDService = websocketCRUDService;
            _hubContext = hubContext;
        }

        [HttpGet("all")]
        public async Task<IActionResult> GetAll()
        {
            var reasons = await _deleteReasonService.GetAll();

            return Ok(reasons);
        }

        [HttpPost]
        public async Task<IActionResult> Create(CreateOrUpdateDeleteReasonDto dto)
        {
            await _deleteReasonService.CreateReason(dto);

            // The broadcast runs only after the awaited service call returns; if that call throws,
            // the exception propagates and no client is told to reload.
            await _hubContext.Clients.All.SendAsync("RELOAD_CANCEL_REASONS");

            return Ok(Result.Success);
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> Update(int id, CreateOrUpdateDeleteReasonDto dto)
        {
            await _deleteReasonService.UpdateReason(id, dto);

            await _hubContext.Clients.All.SendAsync("RELOAD_CANCEL_REASONS");

            return Ok(Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            await _deleteReasonService.DeleteReason(id);

            await _hubContext.Clients.All.SendAsync("RELOAD_CANCEL_REASONS");

            return Ok(Result.Success);
        }

        [HttpPost("synchronize")]
        public async Task<IActionResult> SynchronizeCancelReasons()
        {
            var reasonsInCloud = await _synchronizationApiClient.GetAllCancelReasons();

            var result = await _websocketCRUDService.HandleCancelReasons(reasonsInCloud);

            // Sent before the result is checked, so clients reload even when applying the fetched
            // reasons failed.
            await _hubContext.Clients.All.SendAsync("RELOAD_CANCEL_REASONS");

            // On failure the whole result object is returned as the 400 body.
            return result.IsSuccess ? Ok(Result.Success) : BadRequest(result);
        }
    }
}
