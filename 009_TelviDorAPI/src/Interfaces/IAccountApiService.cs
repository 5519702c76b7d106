/*
 * Declares the account and transaction calls: creating, updating, deleting and listing accounts;
 * looking up, cancelling and paging through transactions; and creating and updating cashbox and
 * default transactions. Write calls return a plain Result. GetTransaction wraps its DTO in a
 * Result, while the two list calls return their data unwrapped.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Interfaces
{
    public interface IAccountApiService
    {
        Task<Result> CreateNewAccount(AccountDto accountDto);

        Task<Result> UpdateAccount(AccountDto accountDto);

        Task<Result> DeleteAccount(int id);

        Task<Result<TransactionDto>> GetTransaction(int transactionId);

        Task<Result> CancelTransaction(int transactionId);

        Task<Result> CreateCashboxTransaction(CreateShiftTransactionDto createShiftTransactionDto);

        Task<Result> UpdateCashboxTransaction(UpdateTransactionDto updateShiftTransactionDto);

        Task<Result> UpdateDefaultTransaction(CreateUpdateAccountTransactionDto createUpdateAccountTransactionDto);

        Task<Result> CreateDefaultTransaction(CreateUpdateAccountTransactionDto createUpdateAccountTransactionDto);

        Task<List<AccountDto>> GetAllAccounts();

        Task<PaginationObjectTransactionObject<TransactionDto>> GetTransactions(GetTransactionQuery getTransactionQuery);
    }
}
