/*
 * Exposes HTTP endpoints for semi-product creation records, each handing its arguments to the
 * injected creation service and wrapping the service's answer. Listing, single lookup and detail
 * lookup are read-only pass-throughs, while creation and cancellation also pass the calling
 * worker's id taken from the request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Extenstions;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    public class SemiProductCreationController : BaseController
    {
        private readonly ISemiProductCreationService _semiProductCreationService;

        public SemiProductCreationController(ISemiProductCreationService semiProductCreationService)
        {
            _semiProductCreationService = semiProductCreationService;
        }

        [HttpGet]
        public async Task<PaginationObject<SemiProductDisplayDto>> GetSemiProducts([FromQuery] IEnumerable<int> id,
            DateTime from,
            DateTime to, int currentPage, int pageSize, string searchingString)
        {
            // Ids arrive as repeated query-string values, and the date range, page, page size and
            // search text are forwarded unchanged, so paging and filtering rules sit entirely in
            // the service.
            var semiProducts = await _semiProductCreationService.GetSemiProducts(id, from, to, currentPage, pageSize,
                searchingString);

            return semiProducts;
        }

        [HttpGet("{id}")]
        public async Task<IActionResult> GetSemiProduct(int id)
        {
            var semiProduct = await _semiProductCreationService.GetSemiProduct(id);
            return Ok(semiProduct);
        }

        [HttpGet("{id}/detail")]
        public async Task<IActionResult> GetSemiProductDetail(int id)
        {
            var semiProduct = await _semiProductCreationService.GetSemiProductDetail(id);
            return Ok(semiProduct);
        }

        [HttpPost]
        public async Task<IActionResult> CreateSemiProducts(SemiProductContainerDto semiProductCreationDto)
        {
            // The worker id comes through the base controller's header helper here, while Cancel
            // uses the request extension; the reply is success once the awaited call returns, and
            // no returned value is inspected.
            await _semiProductCreationService.ManageSemiProduct(semiProductCreationDto,
                GetWorkerIdFromRequestHeader());
            return Ok(Result.Success);
        }

        [HttpPut("{id}/cancel")]
        public async Task<IActionResult> Cancel(int id)
        {
            var result =
                await _semiProductCreationService.CancelCreation(id, Request.GetWorkerId());
            // A failed cancellation returns the same result object with status 400; the cast gives
            // both branches of the conditional a common type.
            return result.IsSuccess ? Ok(result) : (IActionResult)BadRequest(result);
        }
    }
}
