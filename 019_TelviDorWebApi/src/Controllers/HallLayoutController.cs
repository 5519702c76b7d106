/*
 * Exposes hall layout operations over HTTP by passing each request to IHallLayoutService and
 * turning its result into a response. Write endpoints return 200 with the result on success and
 * 400 with it on failure, except the global setting update, which always answers 200. Create,
 * detail update and active status changes also broadcast ReloadTables to every client connected to
 * CommonHub, and a global setting change broadcasts its new value, so open views can refresh. Read
 * endpoints return the service's DTOs directly for MVC to serialize.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;

namespace TelviDor.WebApi.Controllers
{
    public class HallLayoutController : BaseController
    {
        private readonly IHallLayoutService _hallLayoutService;
        /// <summary>
        /// The hub context lets this controller push SignalR messages to clients from outside any
        /// hub method.
        /// </summary>
        private readonly IHubContext<CommonHub> _hubContext;

        public HallLayoutController(IHallLayoutService hallLayoutService, IHubContext<CommonHub> hubContext)
        {
            _hallLayoutService = hallLayoutService;
            _hubContext = hubContext;
        }

        [HttpGet("all")]
        public async Task<IEnumerable<GetHallLayoutDto>> GetAll()
        {
            var dtos = await _hallLayoutService.GetAll();
            return dtos;
        }

        [HttpPost]
        public async Task<IActionResult> CreateNewHallLayout(CreateOrUpdateHallLayoutDto createOrUpdateHallLayoutDto)
        {
            var result = await _hallLayoutService.Create(createOrUpdateHallLayoutDto);
            // The broadcast runs before the result is checked, so clients are told to reload even
            // when the create failed.
            await _hubContext.Clients.All.SendAsync("ReloadTables");
            // The cast gives the conditional one common type, since Ok and BadRequest produce
            // different result classes.
            return result.IsSuccess
                 ? Ok(result)
                 : (IActionResult)BadRequest(result);
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> UpdateHallLayout(int id, CreateOrUpdateHallLayoutDto createOrUpdateHallLayoutDto)
        {
            var result = await _hallLayoutService.Update(id, createOrUpdateHallLayoutDto);
            // Unlike create, no ReloadTables broadcast is sent after an update.
            return result.IsSuccess
                ? Ok(result)
                : (IActionResult)BadRequest(result);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteHallLayout(int id)
        {
            // Deleting also sends no broadcast, so connected clients are not told to refresh.
            var result = await _hallLayoutService.Delete(id);
            return result.IsSuccess
                ? Ok(result)
                : (IActionResult)BadRequest(result);
        }
        [HttpGet("{id}/detail")]
        public async Task<GetHallLayoutDetailDto> GetHallLayoutDetail(int id)
        {
            var getHallLayoutDetailDto = await _hallLayoutService.GetHallLayoutDetail(id);
            return getHallLayoutDetailDto;
        }

        [HttpPut("{id}/detail")]
        public async Task<IActionResult> UpdateHallLayoutDetail(int id, UpdateHallLayoutDetailDto updateHallLayoutElementDto)
        {
            var result = await _hallLayoutService.UpdateHallLayoutDetail(id, updateHallLayoutElementDto);
            await _hubContext.Clients.All.SendAsync("ReloadTables");
            return result.IsSuccess
                ? Ok(result)
                : (IActionResult)BadRequest(result);
        }
        [HttpPut("{id}/active")]
        public async Task<IActionResult> UpdateHallActiveStatus(int id, UpdateLayoutStatusDto updateHallActiveStatusDto)
        {
            var result = await _hallLayoutService.UpdateActiveStatus(id, updateHallActiveStatusDto);
            await _hubContext.Clients.All.SendAsync("ReloadTables");
            return result.IsSuccess
                ? Ok(result)
                : (IActionResult)BadRequest(result);
        }

        [HttpPut("setting")]
        public async Task<IActionResult> UpdateGlobalSetting(UpdateLayoutGlobalSettingDto updateLayoutGlobalSettingDto)
        {
            var result = await _hallLayoutService.UpdateGlobalSetting(updateLayoutGlobalSettingDto);
            // The payload is result.Value, which lets clients apply the new setting without
            // fetching it again.
            await _hubContext.Clients.All.SendAsync("HALL_LAYOUT_GLOBAL_SETTING_CHANGED", result.Value);
            // The response is 200 with a generic success even if the service result reports a
            // failure.
            return Ok(Result.Success);
        }

        [HttpGet("setting")]
        public async Task<GetHallLayoutGlobalSettingDto> GetGlobalSetting()
        {
            var getLayoutGlobalSettingDto = await _hallLayoutService.GetHallLayoutGlobalSetting();
            return getLayoutGlobalSettingDto;
        }

        [HttpPost("duplicate")]
        public async Task<IActionResult> MakeHallLayoutDuplicate(CreateHallLayoutDuplicateDto createHallLayoutDuplicateDto)
        {
            // The copy is created without notifying hub clients.
            var result = await _hallLayoutService.CreateHallLayoutDuplicate(createHallLayoutDuplicateDto);
            return result.IsSuccess
                 ? Ok(result)
                 : (IActionResult)BadRequest(result);
        }
    }
}
