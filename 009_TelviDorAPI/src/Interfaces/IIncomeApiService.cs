/*
 * Declares income operations: a paged and filtered history, one income by id, capitalization to
 * the warehouse, cancellation and deletion. There are two capitalize calls:
 * CapitalizeExistedIncomeToWarehouse reports a bool, while CapitalizeIncomeToWarehouse returns a
 * Result.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IIncomeApiService
    {
        /// <summary>
        /// Filters by date range, provider id and a list of ingredient ids, and returns
        /// PaginationWorkerShiftObject rather than PaginationObject; searchingString is optional.
        /// </summary>
        Task<PaginationWorkerShiftObject<IncomeHistory>> GetIncomeHistory(DateTime from, DateTime to, int currentPage, int pageSize, int providerId, IEnumerable<int> ingredientIdList, string searchingString = null);

        Task<IncomeDto> GetIncome(int incomeId);

        Task<bool> CapitalizeExistedIncomeToWarehouse(IncomeDto income);

        Task<Result> CapitalizeIncomeToWarehouse(IncomeDto income);

        Task<bool> CancelIncome(int incomeId);

        /// <summary>
        /// Deleting an income cancels it (its stock and provider balance are taken back).
        /// </summary>
        Task<bool> DeleteIncome(int incomeId);
    }
}
