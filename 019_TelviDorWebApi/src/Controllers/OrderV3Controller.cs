/*
 * Serves the order HTTP endpoints: creating, updating and completing orders (with or without
 * debt), cancelling, restoring, pre-payments, splitting and moving guest items, table union and
 * separation, discounts, service percentage, pre-cheque cancel and returns. Most actions stamp the
 * worker id from the request header onto the request, delegate to an injected manager or service,
 * and map the result's IsSuccess to 200 or 400 with the whole result as the body. Completion goes
 * through HandleWhenOrderCompleting, which creates or updates depending on whether OrderId is
 * zero. Restore and debt completion work on the DbContext directly, and restore then notifies
 * every SignalR client and starts a synchronization send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    public class OrderV3Controller : BaseController
    {
        /// <summary>
        /// Shared by the actions that work on data directly (debt completion, restore, pre-payment
        /// reading, pre-cheque cancel, outcome removal); entities loaded through it are tracked, so
        /// changing them and calling SaveChangesAsync is what persists them.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly Telvidor.Application.Contract.Services.Loyalty.ILoyaltyProvider _loyaltyProvider;
        private readonly Services.IFireAndForgetSynchronizationSender _fireAndForgetSynchronizationSender;
        private readonly Services.IStockService _stockService;
        private readonly IShiftService _shiftService;
        private readonly Services.IDesktopOrderManager _desktopOrderManager;
        private readonly Services.IOrderCompleteManager _orderCompleteManager;
        private readonly Services.IQuavonoManager _quavonoManager;
        private readonly IOrderOperationService _orderOperationService;
        private readonly Microsoft.AspNetCore.SignalR.IHubContext<Hubs.CommonHub> _hubContext;
        private readonly Microsoft.Extensions.Logging.ILogger<OrderController> _logger;
        public OrderV3Controller(
            TelviDorDbContext dbContext, 
            Telvidor.Application.Contract.Services.Loyalty.ILoyaltyProvider loyaltyProvider, 
            Services.IFireAndForgetSynchronizationSender fireAndForgetSynchronizationSender, 
            Services.IStockService stockService,
            IShiftService shiftService, 
            Services.IDesktopOrderManager desktopOrderManager, 
            Services.IOrderCompleteManager orderCompleteManager, 
            Services.IQuavonoManager quavonoManager, 
            IOrderOperationService orderOperationService,
            Microsoft.AspNetCore.SignalR.IHubContext<Hubs.CommonHub> context,
            Microsoft.Extensions.Logging.ILogger<OrderController> logger)
        {
            _dbContext = dbContext;
            _loyaltyProvider = loyaltyProvider;
            _fireAndForgetSynchronizationSender = fireAndForgetSynchronizationSender;
            _stockService = stockService;
            _shiftService = shiftService;
            _desktopOrderManager = desktopOrderManager;
            _orderCompleteManager = orderCompleteManager;
            _quavonoManager = quavonoManager;
            _orderOperationService = orderOperationService;
            _hubContext = context;
            _logger = logger;
        }

        #region create order
        /// <summary>
        /// The worker id from the header always overwrites any WorkerId sent in the body; a failed
        /// creation is returned as 400 with the same result object, so validation messages reach
        /// the client.
        /// </summary>
        [HttpPost("create")]
        public async Task<IActionResult> CreateOrder([FromBody] CreateOrderDto createOrderDto)
        {
            //add additionall properties from request headers
            createOrderDto.WorkerId = GetWorkerIdFromRequestHeader();

            //create order
            var creationResult = await _desktopOrderManager.CreateOrder(createOrderDto);

            // Check for validation error
            if (!creationResult.IsSuccess)
            {
                return BadRequest(creationResult);
            }

            // Return successful result
            return Ok(creationResult);
        }
        #endregion

        /// <summary>
        /// Same flow as CreateOrder but returns the raw result instead of an HTTP response, so that
        /// HandleWhenOrderCompleting can reuse it for complete requests that carry OrderId 0.
        /// </summary>
        private async Task<CreatedOrUpdatedOrderResult> HandleOrderCreating(IOrderCreateDto createOrderDto)
        {
            //add additionall properties from request headers
            createOrderDto.WorkerId = GetWorkerIdFromRequestHeader();

            //create order
            return await _desktopOrderManager.CreateOrder(createOrderDto);
        }

        #region update order
        
        [HttpPut("update")]
        public async Task<IActionResult> UpdateOrder([FromBody] UpdateOrderDto updateOrderDto)
        {
            
            var validatedOrder = await HandleOrderUpdating(updateOrderDto);

            return validatedOrder.IsSuccess ? Ok(validatedOrder) : BadRequest(validatedOrder);
        }

        /// <summary>
        /// Shared by UpdateOrder and the completion path for existing orders; besides the header
        /// worker id it forwards the terminal token, so both values come from the request, not from
        /// the body.
        /// </summary>
        private async Task<CreatedOrUpdatedOrderResult> HandleOrderUpdating(IOrderUpdateDto updateOrderDto)
        {

            updateOrderDto.WorkerId = GetWorkerIdFromRequestHeader();

            return await _desktopOrderManager.UpdateOrder(updateOrderDto, GetTerminalToken());
        }
        #endregion
        
        #region complete order
        [HttpPost("complete")]
        public async Task<IActionResult> CompleteOrder(CompleteOrderDto completeOrderDto)
        {
            // A complete request with OrderId 0 creates the order, any other id updates the
            // existing one; see HandleWhenOrderCompleting.
            var validatedOrder = await HandleWhenOrderCompleting(completeOrderDto);

            return validatedOrder.IsSuccess ? Ok(validatedOrder) : BadRequest(validatedOrder);
        }
        #endregion
       
        #region return order

        
        #region new complete order with debt

        [HttpPost("complete-with-debt")]
        public async Task<IActionResult> CreateAndThenCompleteOrderWitDebt(CreateDebtOrderDto createDebtOrderDto)
        {

            // Rejects debt amounts above 9,999,999,999 before anything is created or saved, using
            // the same cap as the payment endpoints below.
            if(createDebtOrderDto.DebtAmount > 9999999999L)
            {
                return BadRequest(Result.CreateFail(Constants.OrderValueExceededMaximumValue));
            }

            // A missing due date is allowed; a due date equal to or earlier than the current local
            // time is rejected, so for example a due date one minute ago fails while one a minute
            // ahead passes.
            if(createDebtOrderDto.DueDate.HasValue && DateTime.Now >= createDebtOrderDto.DueDate)
            {
                return BadRequest(Result.CreateFail(Constants.UnableCreateOrderWithDebt_WhenDueDateIsInPast));
            }

            // Both flags are set on the nested complete DTO before it goes through the normal
            // completion path, so the order manager sees this as an instantly completed debt
            // order.
            createDebtOrderDto.CompleteOrderDto.IsDebt = true;
            //we know it is not possible to call api methods directly, but this condition set flags to skip response building
            createDebtOrderDto.CompleteOrderDto.InstantlyCompleteOrder = true;

            //handle order closing with creating
            var validatedOrder = await HandleWhenOrderCompleting(createDebtOrderDto.CompleteOrderDto);


            // The debt record is written only after the order completed; on failure the completion
            // result is returned unchanged and no debt is stored.
            if (validatedOrder.IsSuccess)
            {
                //load order
                var completedOrder = await _dbContext.Orders.FindAsync(validatedOrder.Value.OrderId);

                // The debt takes the customer from the completed order, so CustomerId.Value is
                // read directly and the order is expected to have a customer at this point; the
                // worker id is read from the header again rather than from the DTO.
                var orderDebt = new OrderDebt
                {
                    Amount = createDebtOrderDto.DebtAmount,
                    Created = DateTime.Now,
                    Comment = createDebtOrderDto.CommentToDebt,
                    CustomerId = completedOrder.CustomerId.Value,
                    OrderId = validatedOrder.Value.OrderId,
                    WorkerId = GetWorkerIdFromRequestHeader(),
                    DueDate = createDebtOrderDto.DueDate
                };

                //apply debt to order
                _dbContext.OrderDebts.Add(orderDebt);

                // The debt is saved in its own SaveChangesAsync after the completion call has
                // returned, so it is not part of whatever the completion itself persisted.
                await _dbContext.SaveChangesAsync();

                validatedOrder.Value.DebtAmount = createDebtOrderDto.DebtAmount;
                // Runs after the save, so the customer's total already includes this new debt;
                // e.g. an earlier open debt of 500 plus this 300 gives 800 on top of DebtAmount
                // 300.
                validatedOrder.Value.TotalDebtAmount = await _dbContext.GetCustomerTotalDebtAmount(completedOrder.CustomerId.Value);
            }

            return validatedOrder.IsSuccess ? Ok(validatedOrder) : BadRequest(validatedOrder);
        }
        #endregion

        [HttpPut("{orderId}/quavono/cancel")]
        public async Task<IActionResult> CancelQuavonoPayment([FromRoute] int orderId)
        {
            // Only cancellation passes the header worker id to the manager; the SMS and status
            // endpoints pass just the order id.
            var result = await _quavonoManager.CancelPayment(orderId, GetWorkerIdFromRequestHeader());
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpPost("{orderId}/quavono/send-sms")]
        public async Task<IActionResult> SendQuavonoSms([FromRoute] int orderId)
        {
            var result = await _quavonoManager.SendSms(orderId);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpPut("{orderId}/quavono/update-status")]
        public async Task<IActionResult> UpdateQuavonoStatus([FromRoute] int orderId)
        {
            var result = await _quavonoManager.UpdateStatus(orderId);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        #region cancel order
        /// <summary>
        /// After cancelling, OrderStatus.Removed will be set
        /// </summary>
        /// <param name="orderId">cancelling order identifier</param>
        /// <param name="cancelOrderRequest">request body</param>
        /// <returns></returns>
        [HttpPut("{orderId}/cancel")]
        public async Task<IActionResult> CancelOrder([FromRoute] int orderId, [FromBody] CancelOrderRequest cancelOrderRequest = null)
        {
            // The body is optional: with no body the reason id and comment passed on are null, and
            // the third argument is always the constant true.
            var cancelResult = 
                await _orderCompleteManager.CancelOrder(new CancelOrderDto(
                    orderId,
                    GetWorkerIdFromRequestHeader(), true,
                    cancelOrderRequest?.ReasonId,
                    cancelOrderRequest?.Comment));

            return cancelResult.IsSuccess ? Ok(cancelResult) : BadRequest(cancelResult);
        }
        #endregion

        [HttpPut("{orderId}/complete")]
        public async Task<IActionResult> FastCompleteOrder([FromRoute] int orderId)
        {
            // Completes an existing order by id alone, with no body, unlike the complete endpoint
            // which takes a full DTO.
            var result = await _orderCompleteManager.CompleteOrder(orderId, GetWorkerIdFromRequestHeader());
            
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpPut("{orderId}/restore")]
        public async Task<IActionResult> RestoreOrder(int orderId)
        {
            // Restore runs its checks in a fixed order and stops at the first that fails:
            // permission, open shift, order exists, not returned, not write-off, no later accepted
            // inventory, no active return, within the restore window, no paid debt, loyalty
            // reversal.
            var workerId = GetWorkerIdFromRequestHeader();
            //verify worker exists
            var worker = await _dbContext.Workers.Select(t => new Worker { Id = t.Id, Permissions = t.Permissions}).FirstOrDefaultAsync(t => t.Id == workerId);

            if (!worker.HasPermission("Order.CanRestoreOrder"))
            {
                return BadRequest(Result.CreateFail(Constants.WorkerDoesntHavePermission));
            }

            // Only success matters here; the shift itself is not used later in this method.
            var getAppropriateShiftResult = await _shiftService.GetAppropriateShift(workerId);
            
            if (!getAppropriateShiftResult.IsSuccess)
            {
                return BadRequest(getAppropriateShiftResult);
            }
            
            //verify order exist 
            var order = await _dbContext.Orders.Select(t => new {t.Id, t.IsUnioned, t.UnionedMainOrderId}).FirstOrDefaultAsync(t => t.Id == orderId);

            if (order == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            if (order.IsUnioned)
            {
                // A unioned order is restored through its main order, so from here on orderId
                // means the main order, including for the return check, outcome removal and the
                // log line.
                orderId = order.UnionedMainOrderId.Value;
            }

            //load order
            var exitedOrder = await _dbContext.Orders
                .Include(x => x.OrderItems)
                .Include(x => x.Customer)
                .Include(x => x.CustomerAddress)
                .Include(x => x.OrderDebt)
                .Include(x => x.OrderPayments)
                .FirstOrDefaultAsync(x => x.Id == orderId);

            if (exitedOrder == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            // Closed at DateTime.MinValue marks an order that was never closed, so there is
            // nothing to restore; success is returned with no save, broadcast or sync.
            if (exitedOrder.Closed == DateTime.MinValue)
            {
                //order is not closed yet
                return Ok(Result.Success);
            }

            //unable to restore returned order
            if (exitedOrder.OrderType.HasFlag(OrderType.Returned))
            {
                return BadRequest(Result.Fail);
            }

            //unable to restore writeOff order
            if (exitedOrder.ExternalOrder == ExternalOrderType.WriteOff)
            {
                return BadRequest(Result.Fail);
            }

            //unable to restore completed order with accepted inventory
            if (
                await _dbContext.InventoryWriteoffs
                    .AnyAsync(x => x.CreatedAt >= exitedOrder.Closed && x.InventoryStatus == InventoryStatus.Accepted))
            {
                return BadRequest(Result.CreateFail(Constants.HasAcceptedInventory));
            }

            //unable to restore completed order with return data
            if (await _dbContext.OrderReturns.AnyAsync(t => t.OrderId == orderId && t.Status != OrderReturnStatus.Canceled))
            {
                return BadRequest(Result.CreateFail(Constants.UnableRestoreOrder_CurrentOrderHasReturnData));
            }


            //cancel order completing with restriction 
            var aplSettings = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();

            var restoringOrderClosingTimeHours = (DateTime.Now - exitedOrder.Closed).TotalHours;
            //unable to restore order closed longer ago than the configured restriction
            if (restoringOrderClosingTimeHours > aplSettings.СompletedOrderRestoreRestrictionHours)
            {
                return BadRequest(Result.CreateFail(Constants.СompletedOrderRestoreRestrictionHoursExceeded));
            }

            //unable to restore debt order if debt has payment
            if (exitedOrder.OrderDebt != null)
            {
                // A debt with any recorded payment cannot be undone, so the restore is refused
                // before anything is changed.
                if (await _dbContext.PayedOrderDebts.AnyAsync(t => t.OrderDebtId == exitedOrder.OrderDebt.Id))
                {
                    return BadRequest(Result.CreateFail(Constants.UnableRestoreOrder_DebtHasPayment));
                }
                
                // The back reference is cleared before Remove; the removal is only staged and is
                // written by the save inside the transaction below.
                exitedOrder.OrderDebt.Order = null;
                _dbContext.OrderDebts.Remove(exitedOrder.OrderDebt);
            }

            // Only orders that got a loyalty discount are touched; a confirmed redemption for the
            // order is reversed with the loyalty provider first.
            if (exitedOrder.LoyaltyDiscount > 0)
            {
                if (
                    await _dbContext.LoyaltyRedemptions
                        .Where(t => t.Status == LoyaltyRedemptionStatus.Confirmed &&
                                    t.OrderId == exitedOrder.Id).Select(t =>
                            new {t.ExternalRedemptionId}).FirstOrDefaultAsync() is var data &&
                    data != null)
                {
                    var reverseResult =
                        await _loyaltyProvider.ReverseAsync(data.ExternalRedemptionId);

                    // Returning here happens before any SaveChangesAsync, so the debt removal
                    // staged above is not written by this request and the order stays closed.
                    if (!reverseResult.IsSuccess)
                    {
                        //it means that we cant complete order because this operation was processed, but callback event is losed, now we cant restore this order bc there are restrictions. so we need to unsave changes and dont complete order. The result will be request error with restrictions
                        return BadRequest(reverseResult);
                    }
                }

                //return value
                exitedOrder.Total += exitedOrder.LoyaltyDiscount;
                exitedOrder.LoyaltyDiscount = 0;
            }

            // The state change is delegated to the entity and becomes persistent only through the
            // save inside the transaction below.
            exitedOrder.Restore();

            // The order save, ingredient restoration and outcome removal are issued inside one
            // transaction opened on this context; if anything throws before CommitAsync, disposing
            // the transaction rolls it back.
            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                await _dbContext.SaveChangesAsync();
                await _stockService.RestoreIngredients(exitedOrder.Id);

                // Uses orderId, which already points to the main order when the requested order
                // was unioned.
                await RemoveOrderOutcome(orderId);
                await transaction.CommitAsync();
            }

            // An order without a waiter maps to id 0; if no worker is found, WorkerFIO in the
            // broadcast stays null.
            var waiterId = exitedOrder.WaiterId ?? default;

            var waiter = await _dbContext.Workers.FirstOrDefaultAsync(x => x.Id == waiterId);
            // Built after the commit so clients receive the restored state, with the total already
            // including any returned loyalty discount.
            var dto = new RestoredOrder
            {
                Created = exitedOrder.Created,
                WaiterId = waiterId,
                GuestCount = exitedOrder.GuestCount,
                OrderId = exitedOrder.Id,
                OrderNumber = exitedOrder.OrderNumber,
                Total = exitedOrder.Total,
                TableModelId = exitedOrder.TableModelId ?? default,
                Address = exitedOrder.CustomerAddress?.Address,
                ArticulId = exitedOrder.ArticulId,
                IsReady = exitedOrder.IsOrderReady,
                OrderStatus = exitedOrder.OrderStatus,
                OrderType = exitedOrder.OrderType,
                PhoneNumber = exitedOrder.Customer?.PhoneNumber,
                WorkerFIO = waiter?.Name,
                Printed = exitedOrder.ChequePrinted,
                WorkerCreatedId = exitedOrder.WorkerCreateId,
                Comment = exitedOrder.Comment,
            };
            
            // Sent to every connected client, not only the requesting terminal, so all screens can
            // show the restored order.
            await _hubContext.Clients.All.SendAsync("OrderRestored", dto);
            _logger.LogInformation("Order restored = {OrderId} by worker {WorkerId}",orderId,workerId);

            // Synchronization is triggered only after the commit and broadcast, immediately before
            // the success response.
            _fireAndForgetSynchronizationSender.Execute();

            return Ok(Result.Success);
        }
        #endregion
        #region operation with preorder prepayment
        [HttpGet("{orderId}/pre-payments")]
        public async Task<List<PreOrderPrePaymentGetDto>> GetOrderPrePayments(int orderId)
        {
            // Returns the plain list rather than a Result wrapper, so this endpoint has no 400
            // path of its own.
            var prepayments = await _dbContext.GetOrderPreorderPrepayments(orderId);

            return  prepayments;
        }

        [HttpPut("{orderId}/handle-prepayment")]
        public async Task<IActionResult> HandlePrePayments(int orderId, OrderPrepaymentRequest orderPrepaymentRequest)
        {
            // Any single prepayment above 9,999,999,999 rejects the whole request before the
            // service is called.
            if(orderPrepaymentRequest.Prepayments.Any(f => f.PaymentAmount > 9999999999L))
            {
                return BadRequest(Result.CreateFail(Constants.OrderValueExceededMaximumValue));
            }
            
            var prepayments = await _orderOperationService.HandlePrepayments(orderPrepaymentRequest);

            // The service's returned payments are always wrapped as a success result.
            return Ok(Result<IEnumerable<PaymentOrderDto>>.CreateSuccess(prepayments));
        }

        [HttpPut("{orderId}/handle-order-payment")]
        public async Task<IActionResult> HandleOrderPayments(int orderId, OrderPrepaymentRequest orderPaymentRequest)
        {
            // The same cap as prepayments.
            if (orderPaymentRequest.Prepayments.Any(f => f.PaymentAmount > 9999999999L))
            {
                return BadRequest(Result.CreateFail(Constants.OrderValueExceededMaximumValue));
            }

            // Whatever the service returns is sent as 200; this endpoint has no BadRequest path
            // after the cap check.
            return Ok(await _orderOperationService.HandleOrderPayments(orderPaymentRequest));
        }
        #endregion

        [HttpPut("{orderId}/guest/split-item")]
        public async Task<IActionResult> SplitOrderItemByGuests(int orderId, SplitGuestItemRequest moveOrderItemRequest)
        {
            // The worker id comes from the header and overwrites any value in the body.
            moveOrderItemRequest.WorkerId = GetWorkerIdFromRequestHeader();
            var result = await _orderOperationService.SplitOrderItemsByGuests(moveOrderItemRequest);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }
        
        [HttpPut("{orderId}/guest/move-item-into-new-order")]
        public async Task<IActionResult> MoveGuestItemIntoNewOrder(int orderId,
            SplitOrderBetweenGuestsRequest movingGuestItemIntoNewOrderRequest)
        {
            // The route order id overwrites the OrderId inside the nested update DTO, so the route
            // decides which order is split.
            movingGuestItemIntoNewOrderRequest.UpdateOrderDto.OrderId = orderId;
            
            var transferResult = await _desktopOrderManager.SplitOrderBetweenGuests(movingGuestItemIntoNewOrderRequest,GetWorkerIdFromRequestHeader());

            return transferResult.IsSuccess ? Ok(transferResult) : BadRequest(transferResult);
        }

        [HttpPut("{orderId}/guest/items/move-to-table/{toTableId}")]
        public async Task<IActionResult> MoveGuestItemIntoNewOrder(
            [FromRoute] int orderId, 
            [FromRoute] int toTableId,
            [FromBody] MoveGuestToAnotherTableRequest movingGuestItemIntoNewOrderRequest)
        {
            // Only the worker id is set on the body here; the manager works from the request body.
            movingGuestItemIntoNewOrderRequest.WorkerId = GetWorkerIdFromRequestHeader();
            
            var transferResult = await _desktopOrderManager.MoveGuestItems(movingGuestItemIntoNewOrderRequest);

            return transferResult.IsSuccess ? Ok(transferResult) : BadRequest(transferResult);
        }

        [HttpPut("{orderId}/items/transfer")]
        public async Task<IActionResult> MoveOrderItemIntoNewOrder(
            [FromRoute] int orderId,
            [FromBody] TransferOrderItemsToAnotherTableDto transferOrderItemsToAnotherTableDto
            )
        {
            // The route order id is passed as a separate argument next to the transfer DTO,
            // together with the header worker id.
            var transferResult = await _desktopOrderManager.TransferOrderItemsToAnotherOrder(transferOrderItemsToAnotherTableDto, orderId, GetWorkerIdFromRequestHeader());

            return transferResult.IsSuccess ? Ok(transferResult) : BadRequest(transferResult);
        }

        [HttpPut("table/{tableId}/union")]
        public async Task<IActionResult> UnionTables([FromRoute] int tableId, [FromBody] UnionTablesRequest unionTablesRequest)
        {
            var responseResult = await _desktopOrderManager.UnionTables(unionTablesRequest, GetWorkerIdFromRequestHeader());

            return responseResult.IsSuccess ? Ok(responseResult) : BadRequest(responseResult);
        }
        [HttpPut("table/{tableId}/separate")]
        public async Task<IActionResult> SeparateUnionedTables([FromRoute] int tableId, [FromBody] SeparateUnionedTableDto unionTablesRequest)
        {
            // The route table id overwrites TableId in the body before the manager is called.
            unionTablesRequest.TableId = tableId;
            var responseResult = await _desktopOrderManager.SeparateUnionedTables(unionTablesRequest, GetWorkerIdFromRequestHeader());

            return responseResult.IsSuccess ? Ok(responseResult) : BadRequest(responseResult);
        }

        [HttpPut("{orderId}/table/release")]
        public async Task<IActionResult> ReleaseAwaitingTableOrrder([FromRoute] int orderId)
        {
            // Delegates with the route order id and header worker id; the result decides 200 or
            // 400.
            var releaseResult = await _desktopOrderManager.ReleaseAwaitingOrder(orderId,GetWorkerIdFromRequestHeader());

            return releaseResult.IsSuccess ? Ok(releaseResult) : BadRequest(releaseResult);
        }

        [HttpPut("{orderId}/discount")]
        public async Task<IActionResult> SetDiscount([FromRoute] int orderId,[FromBody] SetDiscountDto setDiscountDto)
        {
            // The discount DTO, route order id and header worker id are passed separately to the
            // manager.
            var setDiscountResult = await _desktopOrderManager.SetDiscount(setDiscountDto,orderId, GetWorkerIdFromRequestHeader());

            return setDiscountResult.IsSuccess ? Ok(setDiscountResult) : BadRequest(setDiscountResult);
        }

        [HttpPut("{orderId}/service-percentage")]
        public async Task<IActionResult> SetServicePercentage([FromRoute] int orderId, [FromBody] SetServicePercentageDto setServicePercentageDto)
        {
            // Unlike most actions here, no worker id is passed to the service.
            var result = await _orderOperationService.SetServicePercentage(setServicePercentageDto, orderId);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// Takes the printed pre-cheque back: the order is no longer locked by it.
        /// </summary>
        [HttpDelete("{orderId}/precheque")]
        public async Task<IActionResult> CancelPrecheque([FromRoute] int orderId)
        {
            // Loaded as a tracked entity, so clearing the flag and saving updates this order row.
            var order = await _dbContext.Orders.FirstOrDefaultAsync(t => t.Id == orderId);
            if (order == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            order.ChequePrinted = false;
            await _dbContext.SaveChangesAsync();
            // Only orders bound to a table trigger the ReloadTable broadcast; other orders are
            // saved without notifying clients.
            if (order.TableModelId.HasValue)
            {
                await _hubContext.Clients.All.SendAsync("ReloadTable", new TelviDor.Shared.Models.ReloadTablMessageDto { TableId = order.TableModelId.Value });
            }

            return Ok(Result.Success);
        }

        [HttpPost("{orderId}/return")]
        public async Task<IActionResult> ReturnOrder([FromRoute] int orderId, [FromBody] ReturnOrderDto returnOrderDto)
        {
            // The return DTO and header worker id are all the service receives.
            var returnedOrder = await _orderOperationService.ReturnOrder(returnOrderDto, GetWorkerIdFromRequestHeader());

            return returnedOrder.IsSuccess ? Ok(returnedOrder) : BadRequest(returnedOrder);
        }

        #region private methods

        private async Task<CreatedOrUpdatedOrderResult> HandleWhenOrderCompleting(ICompleteOrderDto completeOrderDto)
        {
            // OrderId 0 means the order does not exist yet; the same DTO is passed to the create
            // or update handler, so it must satisfy both the create and the update interfaces.
            if (completeOrderDto.OrderId == 0)
            {
                //complete new order
                return await HandleOrderCreating(completeOrderDto);
            }
           
            //complete exist order
            return await HandleOrderUpdating(completeOrderDto);
        }

        /// <summary>
        /// Removes at most one outcome, the first that matches the order, and saves at once; when
        /// none exists nothing is saved.
        /// </summary>
        private async Task RemoveOrderOutcome(int orderId)
        {
            var orderOutCome = await _dbContext.OrderOutComes
                .FirstOrDefaultAsync(x => x.OrderId == orderId);
            
            if (orderOutCome != null)
            {
                _dbContext.OrderOutComes.Remove(orderOutCome);
                await _dbContext.SaveChangesAsync();
            }
        }
        #endregion
    }
}
