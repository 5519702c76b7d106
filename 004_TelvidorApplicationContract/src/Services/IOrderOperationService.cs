/*
 * Declares operations on existing orders: prepayments and payments, splitting by guests, moving
 * guest items to another table, uniting and separating tables, transferring items, discounts,
 * service percentage and returns. SplitOrderBetweeenGuests and UnionTables return ResultWithError
 * with CreatedOrUpdatedErrorResult, while most other calls return Result or a typed Result.
 * Several calls take workerId as an argument outside the request.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderOperationService
    {
        /// <summary>
        /// Returns the payment DTOs directly, without a Result wrapper, unlike HandleOrderPayments,
        /// which takes the same request type.
        /// </summary>
        Task<IEnumerable<PaymentOrderDto>> HandlePrepayments(OrderPrepaymentRequest orderPrepaymentRequest);
        /// <summary>
        /// Saves the payments (not prepayments) of an order: upserts the listed ones, deletes the
        /// DeletedPrepaymentsListId ones.
        /// </summary>
        Task<Result> HandleOrderPayments(OrderPrepaymentRequest orderPaymentRequest);
        Task<ResultWithError<OrderSplittedByGuestsResult,CreatedOrUpdatedErrorResult>> SplitOrderBetweeenGuests(SplitOrderBetweenGuestsRequest movingGuestItemIntoNewOrderRequest, int workerId);
        Task<Result<OrderWithRemovedOrderItemDto>> SplitOrderItemsByGuests(SplitGuestItemRequest moveOrderItemRequest);
        Task<Result<MovingGuestItemsResult>> MoveGuestItemsToAnotherTable(MoveGuestToAnotherTableRequest moveGuestToExistingOrderRequest);
        Task<ResultWithError<TableUnionedResult, CreatedOrUpdatedErrorResult>> UnionTables(UnionTablesRequest unionOrderRequest, int workerId);
        Task<Result<SeparateUnionedTableResult>> SeparateUnionedTables(SeparateUnionedTableDto separateUnionedTableDto, int workerId);
        /// <summary>
        /// The source order id comes as originalOrderId, apart from the DTO.
        /// </summary>
        Task<Result> TransferOrderItemToAnotherOrders(TransferOrderItemsToAnotherTableDto moveOrderItemsToAnotherTableDto, int originalOrderId, int workerId);
        Task<Result> SetDiscount(SetDiscountDto setDiscountDto, int orderId, int workerId);
        /// <summary>
        /// Unlike SetDiscount, this takes no workerId.
        /// </summary>
        Task<Result> SetServicePercentage(SetServicePercentageDto setServicePercentageDto, int orderId);
        Task<Result> ReturnOrder(ReturnOrderDto dto, int workerId);
    }
}
