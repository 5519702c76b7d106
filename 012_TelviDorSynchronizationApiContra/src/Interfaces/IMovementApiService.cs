/*
 * Declares stock-movement calls: listing the movements between two dates one page at a time,
 * fetching one by id, and accepting or cancelling one. Both state changes also pass a workerId.
 */
using System;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface IMovementApiService
    {
        Task<MovementPagedResponseResult> GetMovements(DateTime fromDate, DateTime toDate, int pageSize, int currentPage);
        Task<WebMovementDto> GetMovement(int id);
        Task<ResponseResult> CancelMovement(int id, int workerId);
        Task<ResponseResult> AcceptMovement(int id, int workerId);
    }
}
