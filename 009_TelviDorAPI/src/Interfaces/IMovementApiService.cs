/*
 * Declares the movement operations: a paged date-range listing, one lookup by id, create, update,
 * delete, and a report over a date range. The listing's id and food point filters default to zero.
 * Create reports a bool, while update and delete return a Result.
 */
using TelviDor.API.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IMovementApiService
    {
        Task<CallCenterApiParent<IEnumerable<MovementResponse>>> GetFoodPointMovements(DateTime from, DateTime to, int currentPage, int pageSize, int id = 0, int selectedFoodPoint = 0);
        Task<MovementResponse> GetFoodPointMovement(int id);
        Task<bool> CreateMovement(MovementRequest movementRequest);
        Task<Result> UpdateMovement(MovementRequest movementRequest);
        Task<Result> DeleteMovement(int id);
        Task<MovementReportResponse> GetMovementReport(DateTime from, DateTime to, int selectedFoodPointId = 0);
    }
}
