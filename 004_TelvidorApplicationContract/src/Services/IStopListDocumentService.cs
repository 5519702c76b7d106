/*
 * Declares stop-list documents: creation and acceptance in a single call, cancellation by id with
 * the acting worker, and reads of one document or a date-ranged page.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IStopListDocumentService
    {
        Task<Result> CancelDocument(int documentId, int workerId);
        Task<Result> CreateAndAcceptDocument(CreateStopListDocumentDto createReadyProductDocumentDto, int workerId);
        Task<Result<StopListDocumentDetailDto>> GetDocument(int id);
        Task<PaginationObject<StopListDocumentDto>> GetDocuments(DateTime fromDate, DateTime toDate, int currentPage, int pageSize);
    }
}
