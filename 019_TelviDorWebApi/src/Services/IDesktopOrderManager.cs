/*
 * Contract for order operations started from the desktop. It covers creating and updating orders,
 * moving guest items, moving items between orders, splitting an order by guest, uniting and
 * separating tables, releasing awaiting orders and setting discounts. Most operations take the
 * acting worker's id.
 */
using TelviDor.Shared.Responses;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.Services
{
    public interface IDesktopOrderManager
    {
        Task<CreatedOrUpdatedOrderResult> CreateOrder(IOrderCreateDto createOrderDto);

        /// <summary>
        /// Update also carries the caller's terminal token.
        /// </summary>
        Task<CreatedOrUpdatedOrderResult> UpdateOrder(IOrderUpdateDto updateOrderDto, string terminalToken);

        Task<Result> MoveGuestItems(MoveGuestToAnotherTableRequest movingGuestItemIntoNewOrderRequest);

        Task<Result> TransferOrderItemsToAnotherOrder(TransferOrderItemsToAnotherTableDto transferOrderItemsToAnotherTableDto, int originalOrderId, int workerId);

        /// <summary>
        /// Split and union both return the order along with its removed items, or a
        /// CreatedOrUpdatedErrorResult.
        /// </summary>
        Task<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>> SplitOrderBetweenGuests(SplitOrderBetweenGuestsRequest movingGuestItemIntoNewOrderRequest, int workerId);

        Task<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>> UnionTables(UnionTablesRequest unionTablesRequest, int workerId);
        Task<Result<SeparateUnionedResponse>> SeparateUnionedTables(SeparateUnionedTableDto separateUnionedTableDto, int workerId);
        Task<Result> ReleaseAwaitingOrder(int orderId, int workerId);
        Task<Result> SetDiscount(SetDiscountDto setDiscountDto, int orderId, int workerId);
    }
}
