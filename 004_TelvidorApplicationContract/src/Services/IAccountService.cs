/*
 * Declares creating and updating accounts, soft deleting one by id, and listing them. Changes
 * report through Result, while listing returns the DTOs directly.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IAccountService
    {
        Task<Result> CreateAccount(AccountDto accountDto);
        Task<Result> UpdateAccount(AccountDto accountDto);
        Task<Result> SoftDelete(int accountId);
        Task<List<AccountDto>> GetAccounts();
    }
}
