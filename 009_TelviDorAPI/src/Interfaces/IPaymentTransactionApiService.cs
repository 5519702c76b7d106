/*
 * Declares paging, create, update and delete operations for payment transactions. One DTO type
 * serves both create and update.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IPaymentTransactionApiService
    {
        /// <summary>
        /// Filters by created and assigned worker ids and a from–to date range, then pages the
        /// rows. The returned page also carries a total.
        /// </summary>
        Task<PaginationObjectWithTotal<PaymentTransactionsDto>> GetPaymentTransactions(int currentPage, int pageSize, int createdWorkerId, int assignedToWorkerId, DateTime fromDate, DateTime toDate);
        Task<Result> CreatePaymentTransaction(CreateUpdatePaymentTransactionDto createUpdatePaymentOutcomeDto);
        Task<bool> UpdatePaymentTransaction(CreateUpdatePaymentTransactionDto createUpdatePaymentOutcomeDto);
        Task<bool> DeletePaymentTransaction(int id);
    }
}
