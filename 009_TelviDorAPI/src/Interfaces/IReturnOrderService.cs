/*
 * Declares async access to return orders: a date-bounded page with a total, cancellation by id
 * reported as a Result, and a detailed view by id.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IReturnOrderService
    {
        Task<PaginationObjectAndTotal<GetReturnOrderDto>> GetReturnOrders(DateTime from, DateTime to, int currentPage, int pageSize);
        Task<Result> CancelReturnOrder(int returnOrderId);
        Task<GetReturnOrderDetailedDto> GetReturnOrderDetailed(int returnOrderId);
    }
}
