/*
 * Cancels an order once Validate has checked it. Validate loads the order with its debt, items and
 * payments, checks the worker's permissions and shift, and rejects external-payment or closed
 * orders. Cancel then deletes any debt, marks the order and the orders unioned under it as
 * canceled, passes its items to the stock service and reverses loyalty redemption. If the order's
 * payments sit in an older, closed shift, it adds correction transactions to the current shift.
 * One SaveChangesAsync commits all of this before any running service is stopped and the response
 * is built.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Loyalty;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services
{
    public class OrderCancelService : IOrderCancelService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IShiftQueryService _shiftService;
        private readonly IOrderServiceService _orderServiceService;
        private readonly IWarehouseStockService _warehouseStockService;
        private readonly IPaymentTransactionService _paymentTransactionService;
        private readonly ILoyaltyManager _loyaltyManager;
        private readonly ILogger<OrderCancelService> _logger;

        public OrderCancelService(
            TelviDorDbContext dbContext, 
            IShiftQueryService shiftService, 
            IOrderServiceService orderServiceService, 
            IWarehouseStockService warehouseStockService,
            IPaymentTransactionService paymentTransactionService,
            ILoyaltyManager loyaltyManager,
            ILogger<OrderCancelService> logger
)
        {
            _dbContext = dbContext;
            _shiftService = shiftService;
            _orderServiceService = orderServiceService;
            _warehouseStockService = warehouseStockService;
            _paymentTransactionService = paymentTransactionService;
            _loyaltyManager = loyaltyManager;
            _logger = logger;
        }

        /// <summary>
        /// Any validation failure is passed on with its error code and message. On success, the
        /// tracked order that Validate loaded is changed in place and saved once.
        /// </summary>
        public async Task<Result<OrderCancelResponse>> Cancel(CancelOrderDto cancelOrderDto)
        {
            var validatedResult = await Validate(cancelOrderDto);
            if (!validatedResult.IsSuccess)
            {
                return Result<OrderCancelResponse>.CreateFail(validatedResult.ErrorCode, validatedResult.Message);
            }

            var order = validatedResult.Value.Order;
            // The debt record is unlinked from the order and deleted, so a canceled order keeps no
            // outstanding debt.
            if (order.OrderDebt != null)
            {
                order.OrderDebt.Order = null;
                _dbContext.OrderDebts.Remove(order.OrderDebt);
            }

            // A ReasonId of zero or less means no reason, and an unknown id also gives null.
            // Either way no reason id is stored and the write-off flag passed to Cancel is false.
            var cancelReason = cancelOrderDto.ReasonId > 0
                ? await _dbContext.CancelReasons.FirstOrDefaultAsync(t => t.Id == cancelOrderDto.ReasonId)
                : null;

            order.Cancel(cancelOrderDto.WorkerId, cancelReason?.Id, cancelOrderDto.CancelComment, cancelReason?.ShouldWriteOffStock ?? false);
            // Only an order without a shift takes the validated current shift. An order already on
            // a shift keeps it, and the correction step below uses that to see that the shifts
            // differ.
            if (order.WorkerShiftId == null)
            {
                order.WorkerShiftId = validatedResult.Value.WorkerShiftId;
            }

            if (order.IsUnioned)
            {
                await CompleteUnionedOrder(order);
            }

            // An empty first set and the order's items as the second set go to the stock service,
            // with saveIfOutStock set.
            await _warehouseStockService.ReserveProductsAsync(Enumerable.Empty<StockModel>(), order.OrderItems.Select(t => new StockModel(t)), saveIfOutStock: true);

			// Loyalty: reverse redemption points deduction
			try
			{
				var reverseResult = await _loyaltyManager.ReverseRedemptionAsync(order.Id, "Order cancelled: " + cancelOrderDto.CancelComment);
				if (!reverseResult.IsSuccess)
				{
					_logger.LogWarning("Failed to reverse loyalty redemption for order {OrderId}: {Error}", order.Id, reverseResult.Message);
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Error reversing loyalty redemption for order {OrderId}", order.Id);
			}

            // Corrections need both shift ids to be positive and different, and the order must
            // have payments. Example: an order paid in shift 12 and canceled in shift 15, with
            // shift 12 already closed, gets correction transactions booked in shift 15 that refer
            // to shift 12.
            if (order.WorkerShiftId > 0 && validatedResult.Value.WorkerShiftId > 0 && order.WorkerShiftId != validatedResult.Value.WorkerShiftId && order.OrderPayments.Any())
            {
                // A shift counts as closed when its Closed time is anything other than
                // DateTime.MinValue.
                var shiftWasClosed = await _dbContext.WorkerShifts.AnyAsync(t => t.Id == order.WorkerShiftId && t.Closed != DateTime.MinValue);

                if (shiftWasClosed)
                {
                    //add correction transactions for older shift
                    var cancelOrderReason = await _dbContext.PaymentTransactionCategoryItems
                        .FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.OrderCancelReasons);

                    // Payments are grouped by method, so each method gives one transaction with
                    // the summed amount. For example, cash payments of 300 and 200 plus a card
                    // payment of 500 give two transactions of 500 each.
                    foreach (var p in order.OrderPayments.GroupBy(p => p.PaymentMethodId).Select(g => new { MethodId = g.Key, Amount = g.Sum(p => p.PaymentAmount) }))
                    {
                        // Every payment in the group has the same PaymentMethodId, so taking the
                        // first one finds that method's account.
                        var accountId = order.OrderPayments.FirstOrDefault(t => t.PaymentMethodId == p.MethodId).PaymentMethod.AccountId;
                        // The current shift from validation is passed before the order's original
                        // shift. The transaction is typed as an order correction outcome.
                        var transaction = AccountTransaction.CreateOrderCorrectionTransaction(p.Amount, DateTime.Now, cancelOrderReason.Id, cancelOrderDto.WorkerId, accountId, order.Id, validatedResult.Value.WorkerShiftId, order.WorkerShiftId.Value, PaymentTransactionType.OrderCorrectionOutcome);
                        _dbContext.AccountTransactions.Add(transaction);
                    }
                }
            }

            // This one save commits the debt removal, the cancellation of the main and unioned
            // orders, the stock call's pending changes and any correction transactions together.
            await _dbContext.SaveChangesAsync();

            // A running service is stopped at the current time, and only then canceled.
            if (order.HasService)
            {
                await _orderServiceService.StopService(order.Id, DateTime.Now, cancelOrderDto.WorkerId);
                await _orderServiceService.CancelService(order.Id, cancelOrderDto.WorkerId);
            }
            
            // The response is taken from the in-memory order after the save. Its items are
            // resolved through EnsureFromOrderItems against the context, and its payments are
            // mapped using their loaded payment methods.
            return Result<OrderCancelResponse>.CreateSuccess(new OrderCancelResponse
            {
                OrderId = order.Id,
                SendedToTax = order.SendedToTax,
                HasService = order.HasService,
                OrderType = order.OrderType,
                TableModelId = order.TableModelId,
                UnionedTablesIdList = order.UnionedTablesIdList,
                Created = order.Created,
                DeliverPrice = order.DeliverPrice,
                DiscountTotal = order.TotalDiscount,
                OrderNumber = order.OrderNumber,
                ItemTotal = order.ItemTotal,
                Total = order.Total,
                ServicePercentage = order.ServicePercentage,
                WorkerCreatedId = order.WorkerCreateId,
                OrderItems = await order.OrderItems.EnsureFromOrderItems(_dbContext),
                OnlineOrderId = order.OnlineOrderId,
                PaymentOrders = order.OrderPayments.Select(payment => new PaymentOrderDto(payment.Id, payment.OrderId, payment.IsPrepay,
                    payment.PaymentMethod.Type, payment.PaymentAmount, payment.PaymentMethodId, payment.PaymentMethod.Title,
                    payment.PaymentMethod.GuidId))
                    .ToList()
            });
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure is returned. The success value
        /// carries the tracked order and the current shift id, which stays null when no shift was
        /// looked up.
        /// </summary>
        private async Task<Result<ValidateResult>> Validate(CancelOrderDto cancelOrderDto)
        {
            // A quick existence query runs before the heavier load with includes. An order counts
            // as canceled by either its IsCanceled flag or its Canceled status.
            if (await IsOrderCanceled(cancelOrderDto.OrderId))
            {
                return Result<ValidateResult>.CreateFail(Constants.CannotCancelOrderOrderAlreadyClosed);
            }

            var order = await _dbContext.Orders
                .Include(x => x.OrderDebt)
                .Include(x => x.VCRSale)
                .Include(x => x.OrderItems)
                .Include(x => x.OrderPayments).ThenInclude(x => x.PaymentMethod)
                .FirstOrDefaultAsync(x => x.Id == cancelOrderDto.OrderId);

            if (order == null)
            {
                return Result<ValidateResult>.CreateFail(Constants.EntityNotFound);
            }

            if (cancelOrderDto.WorkerId.HasValue)
            {
                // Only Id and Permissions are projected, which is all the permission checks below
                // need.
                var worker = await _dbContext.Workers
                    .Select(t => new Worker { Id = t.Id, Permissions = t.Permissions})
                    .FirstOrDefaultAsync(t => t.Id == cancelOrderDto.WorkerId);
                // Requests without a WorkerId skip both permission checks.
                if (worker == null || !worker.HasPermission("Order.CanCancel"))
                {
                    return Result<ValidateResult>.CreateFail(Constants.WorkerDoesntHavePermission);
                }

                // A worker who does not own the order needs at least one of the two wider
                // permissions.
                if (!order.MyOrder(worker.Id) && !worker.HasPermission("Order.CanEditOrderOpenedNotMyself")
                    && !worker.HasPermission("Order.CanPrintOrCancelOrCompleteSomeoneOrder"))
                {
                    return Result<ValidateResult>.CreateFail(Constants.WorkerDoesntHavePermission);
                }
            }

            int? workerShiftId = null;
            var workerShiftIsClosed = false;

            // The shift is looked up only when a worker is given and the request asks for shift
            // validation. Otherwise workerShiftId stays null, so Cancel leaves the order's shift
            // as it is and books no corrections.
            if (cancelOrderDto.WorkerId.HasValue && cancelOrderDto.ValidateWorkerShift)
            {
                var shiftResult = await _shiftService.GetAppropriateShift(cancelOrderDto.WorkerId.Value);

                // A missing or closed current shift is fatal only for an order that has no shift
                // yet, because such an order will be assigned the current shift. Orders already on
                // a shift go ahead without a valid current shift.
                if (order.WorkerShiftId == null)
                {
                    if (!shiftResult.IsSuccess)
                    {
                        return Result<ValidateResult>.CreateFail(shiftResult.ErrorCode, shiftResult.Message);
                    }

                    if (shiftResult.Value.ClosedAt != DateTime.MinValue)
                    {
                        return Result<ValidateResult>.CreateFail(Constants.ShiftClosed);
                    }
                }

                if (shiftResult.IsSuccess && shiftResult.Value != null)
                {
                    workerShiftId = shiftResult.Value.Id;
                    workerShiftIsClosed = shiftResult.Value.IsClosed;
                }
            }

            // An order whose external payment is pending or already received is refused.
            if (order.ExternalPaymentStatus == ExternalPaymentStatus.PaymentPending || order.ExternalPaymentStatus == ExternalPaymentStatus.PaymentReceived)
            {
                return Result<ValidateResult>.CreateFail(Constants.OrderHasExternalPayment);
            }

            // Orders of this external type, and orders already closed below, can be canceled only
            // when the request comes from the external side.
            if (order.ExternalOrder == ExternalOrderType.Yandex3 && !cancelOrderDto.CancelingFromExternal)
            {
                return Result<ValidateResult>.CreateFail(Constants.YandexOrderCannotBeCanceled);
            }

            if(order.Closed != DateTime.MinValue && !cancelOrderDto.CancelingFromExternal)
            {
                return Result<ValidateResult>.CreateFail(Constants.CannotCancelOrderOrderAlreadyClosed);
            }

            return Result<ValidateResult>.CreateSuccess(new ValidateResult
            {
                WorkerShiftId = workerShiftId,
                Order = order,
                IsClosed = workerShiftIsClosed
            });
        }

        /// <summary>
        /// Only checks whether a matching row exists; the order itself is not loaded.
        /// </summary>
        private Task<bool> IsOrderCanceled(int orderId)
        {
            return _dbContext.Orders.AnyAsync(x => x.Id == orderId && (x.IsCanceled || x.OrderStatus == OrderStatus.Canceled));
        }

        /// <summary>
        /// Cancels every other order unioned under this main order, using the main order's
        /// WorkerCloseId, and moves each one to the main order's shift. The caller's
        /// SaveChangesAsync saves these changes.
        /// </summary>
        private async Task CompleteUnionedOrder(Order order)
        {
            var orders = await _dbContext.Orders
                .Where(f => f.IsUnioned && f.UnionedMainOrderId == order.Id && order.Id != f.Id)
                .ToListAsync();

            foreach (var o in orders)
            {
                o.Cancel(order.WorkerCloseId, comment: null);
                o.WorkerShiftId = order.WorkerShiftId;
            }
        }
    }
}
