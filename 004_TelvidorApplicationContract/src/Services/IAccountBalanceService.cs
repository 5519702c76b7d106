/*
 * Declares one asynchronous call that recalculates account balances and returns no value.
 */
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IAccountBalanceService
    {
        Task RecalculateAccountBalances();
    }
}
