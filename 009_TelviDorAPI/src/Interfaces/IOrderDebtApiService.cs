/*
 * Declares asynchronous operations to create, list, update and delete paid debt entries, and to
 * read unpaid order debts by customer phone number.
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
    public interface IOrderDebtApiService
    {
        Task<Result> CreatePayedDebt(PayedDebtDto model);
        Task<bool> DeletePayedDebt(int id);
        /// <summary>
        /// Filters by a date range, worker id and customer phone, then pages by current page and
        /// page size.
        /// </summary>
        Task<PaginationObject<PayedDebtOpeartion>> GetPayedDebtsList(DateTime from, DateTime to, int workerId, string customerPhone, int currentPage, int pageSize);
        Task<bool> UpdatePayedDebt(PayedDebtDto model);
        Task<IEnumerable<OrderDebtDto>> GetUnpayedOrderDebts(string customerPhonenumber);
    }
}
