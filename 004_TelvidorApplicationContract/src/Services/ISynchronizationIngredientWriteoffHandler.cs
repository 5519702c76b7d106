/*
 * Declares create, cancel and edit handling of synchronized ingredient writeoffs. Each method
 * takes a contract model and returns the IngredientWriteoff entity wrapped in a Result.
 * Cancellation uses the shared SynchronizationCancel model, which the income, inventory, movement
 * and semi-product handlers also take.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ISynchronizationIngredientWriteoffHandler
    {
        Task<Result<IngredientWriteoff>> CreateWriteoff(Telvidor.Application.Contract.Models.SynchronizationIngredientWriteoff synchronizationIngredientWriteoff);
        Task<Result<IngredientWriteoff>> CancelWriteoff(Telvidor.Application.Contract.Models.SynchronizationCancel synchronizationCancel);
        Task<Result<IngredientWriteoff>> EditWriteoff(Telvidor.Application.Contract.Models.SynchronizationIngredientWriteoffEditDto dto);
    }
}
