/*
 * Exposes HTTP endpoints for pre-orders. Reads, creates, updates and cancels go through
 * IPreOrderService, and IPreOrderNotificationManager is kept in step after each successful create,
 * update or cancel. Postpone and accept are handled by the notification manager alone. Write
 * requests take their worker id from the request header, not from the body. Each write action
 * answers 400 with the failing result object, or 200 with the successful one.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.SignalR;
using Telvidor.Application.Contract.Services;
using TelviDor.WebApi.Services;

namespace TelviDor.WebApi.Controllers
{
    public class PreOrderController: BaseController
    {
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly IPreOrderService _preOrderService;
        private readonly IPreOrderNotificationManager _preOrderNotificationManager;
        public PreOrderController(IHubContext<CommonHub> hubContext, IPreOrderService preOrderService, IPreOrderNotificationManager preOrderNotificationManager)
        {
            _hubContext = hubContext;
            _preOrderService = preOrderService;
            _preOrderNotificationManager = preOrderNotificationManager;
        }

        [HttpGet("{id}")]
        public async Task<PreOrderGetDto> GetPreOrder(int id)
        {
            var result = await _preOrderService.GetPreOrder(id);
            return result;
        }

        [HttpGet("active")]
        public Task<List<PreOrderDisplayDto>> GetActivePreOrders()
        {
            return _preOrderService.GetActivePreOrders();
        }

        [HttpPost]
        public async Task<IActionResult> CreatePreOrder(PreOrderRequestDto preOrder)
        {
            // Overwrites any worker id the client sent, so the id recorded for the write always
            // comes from the header.
            preOrder.WorkerId = GetWorkerIdFromRequestHeader();
            var result = await _preOrderService.Create(preOrder);
            // Registration runs only on success and uses the id in the returned value, before the
            // response is built.
            if (result.IsSuccess)
            {
                await _preOrderNotificationManager.RegisterNotification(result.Value.Id);
            }
            return !result.IsSuccess ? BadRequest(result) : (IActionResult)Ok(result);
        }

        [HttpPut]
        public async Task<IActionResult> Update(PreOrderRequestDto preOrder)
        {
            preOrder.WorkerId = GetWorkerIdFromRequestHeader();
            var result = await _preOrderService.Update(preOrder);
            // On success the notification is registered again for the updated pre-order's id.
            if (result.IsSuccess)
            {
                await _preOrderNotificationManager.RegisterNotification(result.Value.Id);
            }
            return !result.IsSuccess ? BadRequest(result) : (IActionResult)Ok(result);
        }

        [HttpPut("{id}/cancel")]
        public async Task<IActionResult> Cancel(CancelPreOrderRequest cancelPreOrderRequest)
        {
            cancelPreOrderRequest.WorkerId = GetWorkerIdFromRequestHeader();
            var result = await _preOrderService.Cancel(cancelPreOrderRequest);
            // The id used here comes from the request object, not the {id} route segment. On
            // success the notification is removed before clients are told.
            if (result.IsSuccess)
            {
                await _preOrderNotificationManager.UnRegisterNotification(cancelPreOrderRequest.Id);
            }

            if (result.IsSuccess)
            {
                // Every client connected to CommonHub gets the cancelled id, not only the caller.
                await _hubContext.Clients.All.SendAsync("PreorderCanceled", new PreOrderCanceledNotification(cancelPreOrderRequest.Id));
                return Ok(result);
            }
            else
            {
                return BadRequest(result);
            }
        }

        [HttpPut("{id}/postpone")]
        public async Task<IActionResult> Postpone(int id)
        {
            // Postpone and accept bypass the pre-order service and act only through the
            // notification manager.
            var result = await _preOrderNotificationManager.Postpone(id);
            return !result.IsSuccess ? BadRequest(result) : (IActionResult)Ok(result);
        }

        [HttpPut("{id}/accept")]
        public async Task<IActionResult> Accept(int id)
        {
            // Accept passes the worker read from the header, in the same way as the write actions.
            var result = await _preOrderNotificationManager.Accept(id, GetWorkerIdFromRequestHeader());
            return !result.IsSuccess ? BadRequest(result) : (IActionResult)Ok(result);
        }
    }
}
