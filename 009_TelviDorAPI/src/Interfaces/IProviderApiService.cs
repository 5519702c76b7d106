/*
 * Declares provider operations beyond those inherited from IItemApiService<ProviderDto>. These are
 * create, update and delete returning Result, payments and their cancellation, and reports over a
 * date range.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IProviderApiService : IItemApiService<ProviderDto>
    {
        Task<IEnumerable<ProviderDto>> GetAllProviders();
        /// <summary>
        /// Returns a ProviderDto inside Result. Cancellation is keyed by transaction id, not by
        /// provider id.
        /// </summary>
        Task<Result<ProviderDto>> MakePayment(ProviderPaymentDto providerPaymentDto);
        Task<Result> CancelProviderTransaction(int transactionId);
        Task<Result> DeleteProvider(int id);
        Task<Result> CreateProvider(ProviderDto model);
        Task<Result> UpdateProvider(ProviderDto model);
        /// <summary>
        /// Incomes, outcomes and the debit–credit summary each take a provider id and a from–to
        /// date range.
        /// </summary>
        Task<IEnumerable<ProviderIncomeDto>> GetProviderIncomes(int providerId,
            DateTime fromDate, DateTime toDate);
        Task<IEnumerable<ProviderPaymentTransactionDto>> GetProviderOutcomes(int providerId,
            DateTime fromDate, DateTime toDate);

        Task<ProviderDebitCreditData> GetProviderDebitCredit(int providerId,
            DateTime fromDate, DateTime toDate);
    }
}
