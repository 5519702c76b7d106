/*
 * Declares async handling of stop-list documents and product stop-list state: date-bounded paging,
 * combined creation and acceptance, cancellation and detail by document id, and listings filtered
 * by product text and category.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IStopListService
    {
        Task<PaginationObject<StopListDocumentDto>> GetStopListDocuments(DateTime fromDate, DateTime toDate, int currentPage, int pageSize);
        Task<Result> CreateAndAcceptStopListDocument(CreateStopListDocumentDto documentDto);
        Task<Result> CancelStopListDocument(int documentId);
        Task<Result<StopListDocumentDetailDto>> GetStopListDocumentDetail(int documentId);
        Task<IEnumerable<StopListProductDto>> GetAllStopListList(string product, int categoryId);
        Task<IEnumerable<AvailableStopListProductDto>> GetAvailableStopList();
        /// <summary>
        /// Takes the product id separately from the status DTO, and the single call covers both
        /// creation and update.
        /// </summary>
        Task<Result> CreateOrUpdateStopList(int productId, UpdateStopListStatus updateReadyProductWarehouseStatusDto);
    }
}
