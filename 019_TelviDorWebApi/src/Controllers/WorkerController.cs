/*
 * Exposes worker log-in, paged and full worker lists, couriers, outside workers, and create,
 * update and delete, each passing straight to an injected service. Log-in and the three changes
 * return the service's Result object itself: 200 when IsSuccess holds and 400 otherwise, so a
 * client reads the same body shape either way.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Services.Http;
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// Log-in by code and the worker list; failures come back as a failed Result with 400.
    /// </summary>
    public class WorkerController : BaseController
    {
        /// <summary>
        /// Both services come from dependency injection and are held for the controller's lifetime,
        /// which is one request.
        /// </summary>
        private readonly IWorkerService _workerService;
        private readonly IDorroRaWorkerApiService _dorroRaWorkerApiService;

        public WorkerController(IWorkerService workerService, IDorroRaWorkerApiService dorroRaWorkerApiService)
        {
            _workerService = workerService;
            _dorroRaWorkerApiService = dorroRaWorkerApiService;
        }

        [HttpPost("login")]
        public async Task<IActionResult> Login([FromBody] LoginRequestDto loginRequestDto)
        {
            // A missing body reaches the service as a null code instead of failing here.
            var result = await _workerService.Login(loginRequestDto?.Code);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpGet]
        public Task<PaginationObject<Worker>> GetWorkers(int currentPage, int pageSize, string searchingString = null)
        {
            // The paging values and the search text go to the service unchecked.
            return _workerService.GetWorkers(currentPage, pageSize, searchingString);
        }

        [HttpGet("all")]
        public Task<IEnumerable<Worker>> GetAll()
        {
            return _workerService.GetAll();
        }

        [HttpGet("couriers")]
        public Task<IEnumerable<CourierDto>> GetCouriers()
        {
            return _workerService.GetCouriers();
        }

        /// <summary>
        /// Workers of the outside staff service (DorroRa); an empty list when it cannot be reached.
        /// </summary>
        [HttpGet("external")]
        public Task<IEnumerable<WorkerApiDto>> GetExternalWorkers()
        {
            return _dorroRaWorkerApiService.GetDorroRaWorkers();
        }

        [HttpPost]
        public async Task<IActionResult> Create([FromBody] WorkerDto dto)
        {
            var result = await _workerService.CreateWorker(dto);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpPut]
        public async Task<IActionResult> Update([FromBody] WorkerDto dto)
        {
            var result = await _workerService.UpdateWorker(dto);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var result = await _workerService.DeleteWorker(id);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }
    }
}
