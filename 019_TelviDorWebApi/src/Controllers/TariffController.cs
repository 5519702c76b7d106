/*
 * Exposes tariff reads and writes over HTTP by passing each request straight to the tariff
 * service, and turns write results into Ok or BadRequest. Update and Delete also send a
 * RELOAD_SERVICES message to every client connected to CommonHub through the hub context. That
 * message always goes out after the service call has finished, so clients reload only once the
 * change has been attempted.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;


namespace TelviDor.WebApi.Controllers
{
    public class UpdateTableIsActiveDto
    {
        public bool IsActive { get; set; }
    }

    public class TariffController : BaseController
    {
        private readonly ITariffService _tariffService;
        private readonly IHubContext<CommonHub> _hubContext;

        public TariffController(
            ITariffService tariffService,
            IHubContext<CommonHub> hubContext)
        {
            _tariffService = tariffService;
            _hubContext = hubContext;
        }

        [HttpGet("all")]
        public Task<List<TariffDto>> GetAll()
        {
            return _tariffService.GetAllTariffs();
        }

        /// <summary>
        /// Paging and filtering are done by the service, and the three query values are passed to
        /// it unchanged.
        /// </summary>
        [HttpGet]
        public Task<PaginationObject<TariffDto>> Get(int currentPage, int pageSize, string searchingString)
        {
            return _tariffService.GetTariffs(currentPage, pageSize, searchingString);
        }

        [HttpPost]
        public async Task<IActionResult> Create(TariffDto tariff)
        {
            await _tariffService.Create(tariff);

            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> Update(UpdateTariffDto tariff)
        {
            await _tariffService.Update(tariff);
            // Sent to all connections, not to one group, once the update call has returned without
            // throwing.
            await _hubContext.Clients.All.SendAsync("RELOAD_SERVICES");
            return Ok(Result.Success);
        }


        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var result = await _tariffService.Delete(id);
            // The broadcast goes out before the result is checked, so clients reload whether the
            // delete succeeded or failed.
            await _hubContext.Clients.All.SendAsync("RELOAD_SERVICES");
            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpGet("{id}/modifications")]
        public Task<IEnumerable<TariffModificationDto>> GetTariffModifications(int id)
        {
            return _tariffService.GetTariffModifications(id);
        }
    }
}
