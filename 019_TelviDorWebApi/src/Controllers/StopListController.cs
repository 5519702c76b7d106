/*
 * Exposes HTTP endpoints for product stop lists and stop-list documents, passing route, query and
 * body values straight to two injected services. Write actions also pass the worker id read from
 * the request header by the base controller, so the service receives who acted. Actions that get a
 * result object map a failed result to 400 and a successful one to 200, with the same result in
 * the body either way; list actions return the service data directly.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    public class StopListController : BaseController
    {
        private readonly IStopListDocumentService _stopListDocumentService;
        private readonly IStopListService _stopListService;

        public StopListController(IStopListDocumentService stopListDocumentService, IStopListService stopListService)
        {
            _stopListDocumentService = stopListDocumentService;
            _stopListService = stopListService;
        }

        /// <summary>
        /// The route productId and the body are forwarded along with the header worker id, and only
        /// the result's IsSuccess decides between 400 and 200.
        /// </summary>
        [HttpPut("product/{productId}")]
        public async Task<IActionResult> UpdateStopListStatus(int productId, UpdateStopListStatus updateReadyProductWarehouseStatusDto)
        {
            var result =
                await _stopListService.CreateOrUpdateProductStopList(productId, GetWorkerIdFromRequestHeader(), updateReadyProductWarehouseStatusDto);

            return !result.IsSuccess
                ? BadRequest(result)
                : Ok(result);
        }

        [HttpGet("all")]
        public Task<IEnumerable<StopListProductDto>> GetAllStopListProducts(string product, int categoryId)
        {
            return _stopListService.GetAllStopListProducts(product, categoryId);
        }

        /// <summary>
        /// Both route attributes bind to this one action, so either path returns the same list.
        /// </summary>
        [HttpGet("availabe")]
        [HttpGet("available")]
        public Task<IEnumerable<AvailableStopListProductDto>> GetAvailableStopListProducts()
        {
            return _stopListService.GetAvailableStopListProducts();
        }
        
        /// <summary>
        /// Dates and paging values come from the query string; any that are missing bind to their
        /// type defaults and are passed on unchanged.
        /// </summary>
        [HttpGet("documents")]
        public Task<PaginationObject<StopListDocumentDto>> GetDocuments(DateTime fromDate, DateTime toDate, int currentPage,
            int pageSize)
        {
            return _stopListDocumentService.GetDocuments(fromDate, toDate, currentPage, pageSize);
        }

        /// <summary>
        /// Overloads the name of the paged action above; the route templates keep the two apart.
        /// </summary>
        [HttpGet("document/{id}")]
        public async Task<IActionResult> GetDocuments([FromRoute] int id)
        {
            var result = await _stopListDocumentService.GetDocument(id);

            return !result.IsSuccess
                ? BadRequest(result)
                : Ok(result);
        }

        [HttpPost("document")]
        public async Task<IActionResult> CreateAndAcceptDocument(CreateStopListDocumentDto createStopListDocumentDto)
        {
            var result =
                await _stopListDocumentService.CreateAndAcceptDocument(createStopListDocumentDto, GetWorkerIdFromRequestHeader());

            return !result.IsSuccess
                ? BadRequest(result)
                : Ok(result);
        }

        /// <summary>
        /// The HTTP DELETE is answered by the service's cancel operation, which is given the acting
        /// worker id.
        /// </summary>
        [HttpDelete("document/{id}")]
        public async Task<IActionResult> CancelDocument(int id)
        {
            var result = await _stopListDocumentService.CancelDocument(id, GetWorkerIdFromRequestHeader());

            return !result.IsSuccess
                ? BadRequest(result)
                : Ok(result);
        }
    }
}
