/*
 * Declares acceptance of a synchronized semi-product container and its cancellation through the
 * shared SynchronizationCancel model. Both return the SemiProductCreationContainer entity in a
 * Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ISynchronizationSemiProductHandler
    {
        Task<Result<SemiProductCreationContainer>> AcceptSemiProduct(Telvidor.Application.Contract.Models.SynchronizationSemiProductContainer synchronizationSemiProductContainer);
        Task<Result<SemiProductCreationContainer>> CancelSemiProductCreation(Telvidor.Application.Contract.Models.SynchronizationCancel synchronizationCancel);
    }
}
