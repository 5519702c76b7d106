/*
 * Reads and updates the customer screen setting through the screen service. After an update is
 * stored, a ScreenMediaChanged message is broadcast to every client connected to CommonHub.
 */
using System;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;

namespace TelviDor.WebApi.Controllers
{
    public class CustomerScreenController : BaseController
    {
        private readonly ICustomerScreenService _customerScreenService;
        private readonly IHubContext<CommonHub> _hubContext;

        public CustomerScreenController(ICustomerScreenService customerScreenService, IHubContext<CommonHub> hubContext)
        {
            _customerScreenService = customerScreenService;
            _hubContext = hubContext;
        }
        
        [HttpGet]
        public async Task<CustomerScreenSettingDto> GetSetting()
        {
            var result = await _customerScreenService.GetCustomerScreenSetting();
            return result;
        }
        
        [HttpPost]
        public async Task<IActionResult> UpdateSetting(UpdateCustomerScreenSettingDto updateCustomerScreenSettingDto)
        {
            await _customerScreenService.UpdateCustomerScreenSetting(updateCustomerScreenSettingDto);
            // The broadcast is sent only after the awaited save, so clients that re-read the
            // setting on this message get the new values. The message itself carries no payload.
            await _hubContext.Clients.All.SendAsync("ScreenMediaChanged");

            return Ok(Result.Success);
        }
    }
}
