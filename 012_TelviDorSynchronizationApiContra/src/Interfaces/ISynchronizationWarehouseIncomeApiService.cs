/*
 * Declares notifications sent after warehouse events: income, inventory, ingredient write-off,
 * movement, transaction, shift transaction and semi-product changes. Each takes the record id and
 * a RealTimeRequest and returns a bare Task, so callers learn only whether the call completed or
 * threw.
 */
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Request;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface ISynchronizationWarehouseIncomeApiService
    {
        Task IncomeAccepted(int id, RealTimeRequest realTimeRequest);
        Task IncomeCanceled(int id, RealTimeRequest realTimeRequest);
        Task InventoryAccepted(int id, RealTimeRequest realTimeRequest);
        Task InventoryCanceled(int id, RealTimeRequest realTimeRequest);
        Task InventoryUpdated(int id, RealTimeRequest realTimeRequest);
        Task IngredientWriteoffCreated(int id, RealTimeRequest realTimeRequest);
        /// <summary>
        /// The edit variant carries an IngredientWriteoffEditedDto payload, unlike create and
        /// cancel, which pass the untyped RealTimeRequest.
        /// </summary>
        Task IngredientWriteoffEdited(int id, RealTimeRequest<IngredientWriteoffEditedDto> realTimeRequest);
        Task IngredientWriteoffCanceled(int id, RealTimeRequest realTimeRequest);
        Task MovementAccepted(int id, RealTimeRequest<WorkerIdDto> realTimeRequest);
        Task MovementCanceled(int id, RealTimeRequest<WorkerIdDto> realTimeRequest);
        Task TransactionCreated(int id, RealTimeRequest realTimeRequest);
        Task TransactionCanceled(int id, RealTimeRequest realTimeRequest);
        /// <summary>
        /// Generic over the payload type, which the caller picks at each call site.
        /// </summary>
        Task ShiftTransactionUpdated<T>(int id, RealTimeRequest<T> realTimeRequest);
        Task SemiProductAccepted(int id, RealTimeRequest realTimeRequest);
        Task SemiProductCanceled(int id, RealTimeRequest realTimeRequest);
    }
}
