/*
 * Declares two kinds of account transactions, shift-cashbox and default, each with its own create
 * and update methods. Creation returns the AccountTransaction in a Result, and cancellation takes
 * the acting worker id. Reads return a filtered page, a single transaction, or its history list.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ITransactionService
    {
        Task<PaginationObjectTransactionObject<TransactionDto>> GetTransactions(GetTransactionQuery getTransactionQuery);
        Task<Result<AccountTransaction>> CreateShiftCashboxTransaction(CreateShiftTransactionDto createTransactionFromCashboxDto);
        Task<Result> CancelTransaction(int transactionId, int workerId);
        Task<Result<TransactionDto>> GetTransaction(int id);
        Task<Result> UpdateShfitTransaction(UpdateTransactionDto updateShiftTransactionDto);
        Task<Result<AccountTransaction>> CreateDefaultTransaction(CreateUpdateAccountTransactionDto createUpdateAccountTransactionDto);
        /// <summary>
        /// Takes the same CreateUpdateAccountTransactionDto type that CreateDefaultTransaction
        /// takes.
        /// </summary>
        Task<Result> UpdateDefaultTransaction(CreateUpdateAccountTransactionDto updateShiftTransactionDto);
        Task<List<TransactionHistoryDto>> GetTransactionHistory(int transactionId);
    }
}
