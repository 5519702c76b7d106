/*
 * Declares the order operations the API exposes, all asynchronous. Read calls return collections
 * or paged objects of order DTOs. State-changing calls are keyed by an order id, a table id or a
 * list of order item ids. Results come back in several shapes (a bool, a Result, a Result carrying
 * a value, or a DTO returned directly), so callers must check which shape each member uses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Interfaces
{
    public interface IOrderApiService
    {
        Task<IEnumerable<AwatingTableDto>> GetAwaitingTables();
        Task<IEnumerable<TakeAwayOrderDTO>> GetTakeAwayOrders();
        Task<IEnumerable<DeliverOrderDTO>> GetDeliverOrders();
        Task<IEnumerable<ExternalOrderDto>> GetDeliverOrdersWithoutCourierAndExternalTakeAway();
        Task<IEnumerable<GetActiveOrderEx>> GetDeliveryAndTakeAwayOrders();
        Task<PaginationObject<CallCenterOrderDTO>> GetOrdersCouriers(int currentPage, int pageSize);
        /// <summary>
        /// Takes a current page and a page size. Unlike GetOrdersCouriers, it returns a page that
        /// also carries a total. Callers that omit courierId pass 0.
        /// </summary>
        Task<PaginationObjectWithTotal<CallCenterOrderDTO>> GetUnPaymentCouriersOrders(int currentPage, int pageSize, int courierId = 0);
        Task<IEnumerable<HallOrderDTO>> GetHallOrders();
        Task<IEnumerable<OrderedProductDto>> GetTvItems(GetTvItemsRequest getNotReadyOrder);
        Task<OrderWithRemovedOrderItemDto> GetOrderWithRemovedOrderItems(int id);
        Task<bool> SetOrdersListReadyStatus(ListOrderReadyStatusRequest request);
        Task<bool> MakeAllOrdersReady();
        /// <summary>
        /// Takes order item ids rather than an order id, like MakeOrderItemsReadyStatus, so one
        /// call can change items from several orders.
        /// </summary>
        Task<Result> ReturnOrderItemsFromReadyStatus(IEnumerable<int> orderItemIds);
        Task<bool> OrderPrinted(int orderId);
        Task<Result> MakeOrderReady(int orderId);
        Task<bool> SetTakeAwayOrderReadyStatus(OrderReadyStatusRequest request);
        Task<Result> MakeOrderItemsReadyStatus(IEnumerable<int> orderItemIds);
        /// <summary>
        /// Takes an OrderType rather than an order id, so it acts on numbering per order type.
        /// </summary>
        Task<bool> ResetOrderNumber(OrderType orderType);
        Task<Result> AttachOrdersToCourier(AttachingOrderToCourierRequest request);
        Task<Result> ResestDeliverStart(int orderId);
        Task<Result> PayDeliverOrder(CompleteOrderRequest completeOrder);
        Task<Result> TakenByCustomer(int orderId);
        Task<Result> TakenByCourier(int orderId);
        Task<Result<int>> GetOpenedOrdersCount();
        /// <summary>
        /// A single DTO carries the order id together with the created and closed worker ids, and
        /// success is reported as a bool.
        /// </summary>
        Task<bool> ChangeCreatedAndClosedOrderWorkerId(OrderIdAndWorkerCreatedAndClosedId orderIdAndWorkerId);
        Task<IEnumerable<TableModelDTO>> GetTableChildOrders(int tableId);
        Task<Result<int>> GetTableActiveChildOrdersCount(int tableId);
        Task<Result<OrderPrintDto>> PreChequeOrder(int id);
        Task<Result> StopService(int orderId);
        Task<Result> CancelService(int orderId);
        Task<Result> RestoreService(int orderId);
        Task<Result<StartServiceResponse>> StartService(int orderId);
        Task<Result> UpdateTimeLimit(TimeLimitRequest timeLimitRequest);
        Task<Result<IEnumerable<GetOrderServiceItemIntervalDto>>> AddServiceItemModification(AddModificationRequest addModificationRequest);
        Task<Result<GetOrderServiceDto>> CreateAndStartService(StartServiceRequest startServiceRequest);
        Task<Result> ChangeWaiter(ChangeOrderWaiterDto changeOrderWaiterDto);
        Task<Result> PrintOrderFromAnotherTerminal(PrintFromAnotherTerminalDto printFromAnotherTerminalDto);
        Task<Result<QuavonoDataDto>> GetQuavonoData(int orderId);
        Task<Result> ChangeOrderPayment(int orderId, ChangeOrderPaymentDto changeOrderPaymentDto);
        Task<GetOrderLabelDto> GetOrderLabels(int orderId);
    }
}
