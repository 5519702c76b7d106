/*
 * Declares accepting a movement from a DTO and cancelling one by id for a worker; each returns the
 * Movement entity inside a Result.
 */
using TelviDor.Domain.Entities;
using Telvidor.Application.Contract.Models;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IMovementService
    {
        Task<Result<Movement>> CancelMovement(int id, int workerId);
        Task<Result<Movement>> AcceptMovement(MovementDto movementDto);
    }
}
