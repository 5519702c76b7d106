/*
 * Declares handling of synchronized account transactions. Creation returns the AccountTransaction
 * in a Result, while cancellation and shift-transaction updates return a Result without a value.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ISynchronizationTransactionHandler
    {
        Task<Result<AccountTransaction>> HandleCreateTransaction(Telvidor.Application.Contract.Models.SynchronizationTransaction synchronizationTransaction);
        Task<Result> HandleCancelTransaction(Telvidor.Application.Contract.Models.SynchronizationCancel synchronizationCancel);

        Task<Result> HandleUpdateShiftTransaction(Telvidor.Application.Contract.Models.SynchronizationShiftTransaction synchronizationShiftTransaction);


    }
}
