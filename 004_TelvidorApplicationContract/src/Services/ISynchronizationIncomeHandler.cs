/*
 * Declares handling of synchronized incomes. An income is created from a SynchronizationIncome
 * model or cancelled through a SynchronizationCancel, each returning the Income in a Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ISynchronizationIncomeHandler
    {
        Task<Result<Income>> CreateNewIncome(Models.SynchronizationIncome synchronizationIncome);
        Task<Result<Income>> CancelIncome(Models.SynchronizationCancel synchronizationCancel);
    }
}
