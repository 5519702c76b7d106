/*
 * Declares the asynchronous call-center order operations: paged filtering, listing orders as
 * GetActiveCallCenterOrderDto items, creating, updating, cancelling and closing. Create and update
 * share the ICompleteOrderDto input and the CreatedOrUpdatedOrderResult output. Cancel and close
 * take only an order id and report their outcome through a Result.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
public interface ICallCenterOrderApiService
    {
        Task<Result> CancelCallCenterOrder(int orderId);

        Task<PaginationObject<CallCenterFilteredOrderDto>> FilterCallCenterOrders(string orderNumber, string customerPhoneNumber, int currentPage, int pageSize);

        Task<CreatedOrUpdatedOrderResult> CreateCallCenterOrder(ICompleteOrderDto order);

        Task<CreatedOrUpdatedOrderResult> UpdateCallCenterOrder(ICompleteOrderDto order);

        Task<Result> CloseCallCenterOrder(int orderId);

        Task<IEnumerable<GetActiveCallCenterOrderDto>> GetCallCenterOrders();
    }
}
