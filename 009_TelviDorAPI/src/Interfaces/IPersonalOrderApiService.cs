/*
 * Declares operations on worker personal orders. Create and update return a
 * WorkerPersonalOrderResponse inside Result. Reads return DTOs directly. Status changes are keyed
 * by an order id or by order item ids.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IPersonalOrderApiService
    {
        Task<Result<WorkerPersonalOrderResponse>> CreateOrder(CreateWorkerPersonalOrderRequest request);
        Task<Result<WorkerPersonalOrderResponse>> UpdateOrder(UpdateWorkerPersonalOrderRequest request);
        Task<IEnumerable<PersonalWorkerOrderDto>> GetActiveOrders();
        Task<PersonalWorkerOrderAsObjectDto> GetPersonalWorkerOrder(int id);
        Task<Result> CancelOrder(int orderId);
        Task<Result> FastCompleteOrder(int orderId);
        Task<Result> MakeOrderItemsReadyStatus(IEnumerable<int> orderItemIds);
        /// <summary>
        /// Takes a ChangeOrderItemsState request and reports success as a bool, whereas
        /// MakeOrderItemsReadyStatus returns Result.
        /// </summary>
        Task<bool> ChangerderItemState(ChangeOrderItemsState changeOrderItemsState);
    }
}
