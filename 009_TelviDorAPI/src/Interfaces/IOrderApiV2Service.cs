/*
 * Declares a second set of asynchronous order operations. They cover creating, updating and
 * completing orders, payments, splitting and transfers, and table union and separation. Create,
 * update and complete all return CreatedOrUpdatedOrderResult. The split and union calls return
 * ResultWithError, which pairs a success DTO with a CreatedOrUpdatedErrorResult; most other
 * members return Result or Result<T>.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Interfaces
{
    public interface IOrderApiV2Service
    {
        /// <summary>
        /// Update, create and complete accept interface types, so any DTO implementing the matching
        /// interface can be passed.
        /// </summary>
        Task<CreatedOrUpdatedOrderResult> UpdateOrder(IOrderUpdateDto updateOrderDto);
        Task<CreatedOrUpdatedOrderResult> CreateOrder(IOrderCreateDto createOrderDto); 
        Task<CreatedOrUpdatedOrderResult> CompleteOrder(ICompleteOrderDto completeOrderDto);

        Task<CreatedOrUpdatedOrderResult> CompleteOrderWithDebt(CreateDebtOrderDto order);

        Task<Result<OrderDtoResponse>> SendQuavonoSms(int orderId);

        Task<Result<OrderDtoResponse>> CancelOrder(int orderId, CancelOrderRequest cancelOrderDto);

        Task<Result<OrderDtoResponse>> FastCompleteOrder(int orderId);

        Task<Result> TryRestoreOrder(int orderId);

        Task<List<PreOrderPrePaymentGetDto>> GetPreOrderPayment(int orderId);

        Task<Result<OrderWithRemovedOrderItemDto>> SplitGuestItems(SplitGuestItemRequest splitGuestItemRequest);

        /// <summary>
        /// The original order id is passed alongside the transfer DTO, not inside it.
        /// </summary>
        Task<Result> TransferOrderItemsToAnotherOrder(TransferOrderItemsToAnotherTableDto transferOrderItemsToAnotherTableDto, int originalOrderId);

        Task<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>> SplitOrderBetweenGuests(int orderId,
            SplitOrderBetweenGuestsRequest movingGuestItemIntoNewOrderRequest);

        /// <summary>
        /// Takes the same OrderPrepaymentRequest as SaveOrderPayments, but returns the resulting
        /// payment DTOs instead of a bare Result.
        /// </summary>
        Task<Result<IEnumerable<PaymentOrderDto>>> SavePrepayment(OrderPrepaymentRequest orderPrepaymentRequest);

        Task<Result> SaveOrderPayments(OrderPrepaymentRequest orderPaymentRequest);

        Task<Result> MoveOrderItemsToExistingOrder(
            MoveGuestToAnotherTableRequest moveGuestToExistingOrderRequest);

        Task<ResultWithError<OrderWithRemovedOrderItemDto, CreatedOrUpdatedErrorResult>> UnionTables(
            UnionTablesRequest unionTablesRequest);

        Task<Result<SeparateUnionedResponse>> SeparateTables(
            SeparateUnionedTableDto separateUnionedTableDto);

        Task<Result> CancelQuavonoPayment(int orderId);
        Task<Result<QuavonoOrderStatusDto>> UpdateQuavonoStatus(int orderId);
        Task<Result> ReleaseAwaitingTableOrder(int orderId);
        Task<Result> SetDiscount(SetDiscountDto setDiscountDto, int orderId);
        Task<Result> SetServicePercentage(SetServicePercentageDto setServicePercentageDto, int orderId);
        Task<Result> ReturnOrder(ReturnOrderDto returnOrderDto);
        Task<Result> CancelPrecheque(int orderId);
    }
}
