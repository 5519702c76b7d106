/*
 * Declares handling of movements given as WebMovementDto: acceptance, mapping into the contract
 * MovementDto, cancellation, and a check on warehouse data.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ISynchronizationMovementService
    {
        Task<Result<Movement>> AcceptMovement(WebMovementDto movement);
        Task<Result<Movement>> CancelMovement(Models.SynchronizationCancel synchronizationCancel);
        /// <summary>
        /// The only synchronous member here; it returns a plain bool computed from the warehouse
        /// DTO.
        /// </summary>
        bool IsWarehouseLocalDesktop(WarehouseDataDto warehouseDataDto);
        Task<Result<Models.MovementDto>> Map(WebMovementDto movementDto);
    }
}
