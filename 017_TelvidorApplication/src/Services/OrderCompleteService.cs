/*
 * Completes an open order on behalf of a worker. Validate checks the order's state, the worker's
 * permission, any running service, the worker's shift and the external payment state, and on
 * success returns the shift to book the order to. CompleteOrder then stops services and loads the
 * tracked order. It checks ownership permissions, tops up payments to match the total, recomputes
 * totals and marks the order complete. When the order belongs to a different, already closed
 * shift, it records a correction transaction from a snapshot of the earlier payments. Worker
 * percentages, shift assignment and unioned child orders follow, and all tracked changes are
 * written by one SaveChangesAsync at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;

namespace Telvidor.Application.Services
{
    public class OrderCompleteService : IOrderCompleteService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IOrderServiceService _orderServiceService;
        private readonly IPaymentTransactionService _paymentTransactionService;
        /// <summary>
        /// Supplies the shift for this completion; its Id is assigned to orders with no
        /// WorkerShiftId and is passed as the current shift to the correction transaction.
        /// </summary>
        private readonly IShiftQueryService _shiftService;

        public OrderCompleteService(
            TelviDorDbContext dbContext,
            IOrderServiceService orderServiceService,
            IPaymentTransactionService paymentTransactionService,
            IShiftQueryService shiftService)
        {
            _dbContext = dbContext;
            _orderServiceService = orderServiceService;
            _paymentTransactionService = paymentTransactionService;
            _shiftService = shiftService;
        }

        /// <summary>
        /// Validation failures are returned with their own code and message, while the later
        /// permission checks fail with Constants.WorkerDoesntHavePermission only; on success the
        /// response carries the recomputed totals and the payments as they will be saved.
        /// </summary>
        public async Task<Result<CompleteOrderResponse>> CompleteOrder(int orderId, int workerId)
        {
            var validatedResult = await Validate(orderId, workerId);
            if (!validatedResult.IsSuccess)
            {
                return Result<CompleteOrderResponse>.CreateFail(validatedResult.ErrorCode, validatedResult.Message);
            }

            // Validate already rejects orders that have a started service item, so this runs for
            // service orders whose items are not started; the stop time is local DateTime.Now.
            if (await _dbContext.Orders.AnyAsync(f => f.Id == orderId && f.HasService))
            {
                await _orderServiceService.StopService(orderId, DateTime.Now, workerId);
            }

            // Loaded tracked with payment methods, items, service item and customer, because later
            // steps change payment amounts and read PaymentMethod.Type, Title and the customer's
            // phone; the result is not null-checked since Validate found the order.
            var order = await _dbContext.Orders.Include(t => t.OrderPayments).ThenInclude(t => t.PaymentMethod)
                .Include(x => x.OrderItems).ThenInclude(x => x.Product).Include(t => t.ServiceItem).Include(f => f.Customer).FirstOrDefaultAsync(x => x.Id == orderId);

            // True only when the order already has a shift id above zero, that shift is not the
            // current one, and it has a Closed value other than MinValue. Example: order on shift
            // 12, current shift 15, shift 12 closed gives true; if shift 12 is still open it gives
            // false.
            var orderWasCompletedInAnotherShift = order.WorkerShiftId.GetValueOrDefault() > 0
                && order.WorkerShiftId != validatedResult.Value.Id && await _dbContext.WorkerShifts.AnyAsync(t =>
                    t.Id == order.WorkerShiftId.Value && t.Closed != DateTime.MinValue);

            IEnumerable<OrderPayment> copiedBeforeUpdateOrderPayments = null;
            if (orderWasCompletedInAnotherShift)
            {
                // These payments are copied into new objects before FillPaymentsDefaultValue
                // changes amounts on the tracked entities. The correction transaction needs the
                // amounts as they were before this completion, the first cash one net of the change.
                copiedBeforeUpdateOrderPayments = order.OrderPayments.Select(p => new OrderPayment
                {
                    Id = p.Id,
                    IsPrepay = p.IsPrepay,
                    OrderId = p.OrderId,
                    PaymentAmount = p.PaymentAmount - (p == order.OrderPayments.FirstOrDefault(t => t.PaymentMethod.Type == PaymentType.Cash) ? order.Change : 0),
                    PaymentMethodId = p.PaymentMethodId
                }).ToList();
            }

            // Only Id and Permissions are projected, which is all HasPermission and MyOrder need
            // here.
            var worker = await _dbContext.Workers.Select(t=> new Worker
            {
                Id= t.Id,
                Permissions = t.Permissions

            }).FirstOrDefaultAsync(t => t.Id == workerId);
            if (worker == null || !worker.HasPermission("Order.CanComplete"))
            {
                return Result<CompleteOrderResponse>.CreateFail(Constants.WorkerDoesntHavePermission);
            }
            // Completing another worker's order needs Order.CanEditOrderOpenedNotMyself or
            // Order.CanPrintOrCancelOrCompleteSomeoneOrder; without either, it is refused only
            // when WorkerCreateId is set, so orders with no creating worker pass.
            if (!order.MyOrder(worker.Id))
            {
                if (!worker.HasPermission("Order.CanEditOrderOpenedNotMyself"))
                {
                    if (!worker.HasPermission("Order.CanPrintOrCancelOrCompleteSomeoneOrder"))
                    {
                        if (order.WorkerCreateId != null)
                        {
                            return Result<CompleteOrderResponse>.CreateFail(Constants.WorkerDoesntHavePermission);
                        }
                    }
                }
            }

            // Pre-order prepayments count toward the paid amount but are not payment rows, so
            // FillPaymentsDefaultValue adds them to the sum rather than to the list.
            var prePaymentTotal = await _dbContext.GetPreOrderPrepaymentsAmountByOrderId(order.Id);
            await FillPaymentsDefaultValue(order, prePaymentTotal);

            // Totals are recomputed after payment filling and written onto the order, so the
            // response and the saved order agree.
            var totalDto = order.CalculateTotals();
            order.Total = totalDto.Total;
            order.ItemTotal = totalDto.ItemTotal;
            order.TotalDiscount = totalDto.TotalDiscount;

            // Must precede CompleteUnionedOrder, which copies this order's WorkerCloseId,
            // WorkerShiftId and OrderStatus onto its children.
            order.Complete(workerId);

            // WorkerShiftId still holds the earlier shift here, because the assignment below only
            // fills a null value; the correction receives the pre-completion payments, the current
            // shift id and that earlier shift id.
            if (orderWasCompletedInAnotherShift)
            {
                await _paymentTransactionService.CreateOrderCorrectionTransactionAsync(order,
                    copiedBeforeUpdateOrderPayments,
                    workerId,
                    validatedResult.Value.Id, order.WorkerShiftId!.Value);
            }

            if (order.OrderType == OrderType.RestaurantOrder)
            {
                (decimal workerCreated, decimal workerClosed, decimal waiterPercent) =
                    await _dbContext.GetWorkersPercent(order.WaiterId, order.WorkerCreateId, order.WorkerCloseId,
                        order.OrderType, order.Customer?.PhoneNumber);

                order.WaiterPercent = order.OrderType == OrderType.RestaurantOrder ? waiterPercent : decimal.Zero;
                order.WorkerCreatedPercent = workerCreated;
                order.WorkerClosedPercent = workerClosed;
            }

            // An order already on a shift keeps it, even a closed one; only orders without a shift
            // are booked to the current shift.
            if (order.WorkerShiftId == null)
            {
                order.WorkerShiftId = validatedResult.Value.Id;
            }

            if (order.IsUnioned)
            {
                await CompleteUnionedOrder(order);
            }

            // Queries stored payment rows, so SendTax reflects the payments in the database before
            // this call's save.
            var isFiskal = await _dbContext.OrderPayments.AnyAsync(t => t.OrderId == order.Id && t.PaymentMethod.IsFiscal);

            // Per-item self price and recipe snapshot are set before the save so they are written
            // together with the completion.
            await _dbContext.SetOrderItemsSelfPriceAndRecipeSnapshotId(order.OrderItems);

            await _dbContext.SaveChangesAsync();

            return Result<CompleteOrderResponse>.CreateSuccess(new CompleteOrderResponse
            {
                OrderId = orderId,
                SendedToTax = order.SendedToTax,
                SendTax = isFiskal,
                Created = order.Created,
                DeliverPrice = order.DeliverPrice,
                DiscountTotal = order.TotalDiscount,
                Total = order.Total,
                OrderNumber = order.OrderNumber,
                ItemTotal = order.ItemTotal,
                ServicePercentage = order.ServicePercentage,
                TableId = order.TableModelId,
                PaymentOrders = order.OrderPayments.Select(payment => new PaymentOrderDto(
                    Id: payment.Id,
                    OrderId: payment.OrderId,
                    IsPrepay: payment.IsPrepay,
                    PaymentType: payment.PaymentMethod.Type,
                    PaymentAmount: payment.PaymentAmount,
                    PaymentMethodId: payment.PaymentMethodId,
                    Title: payment.PaymentMethod.Title,
                    PaymentMethodGuidId: payment.PaymentMethod.GuidId)).ToList()
            });
        }

        /// <summary>
        /// Checks run in order and the first failure is returned: order exists, worker may
        /// complete, order not closed, external payment not closed, no started service, a shift is
        /// available, and the external payment rules. On success the shift result from
        /// GetAppropriateShift is passed back to CompleteOrder.
        /// </summary>
        private async Task<Result<ActiveShiftDto>> Validate(int orderId, int workerId)
        {
            var order = await _dbContext.Orders.AsNoTracking().FirstOrDefaultAsync(t=>t.Id==orderId);
            if (order == null)
            {
                return Result<ActiveShiftDto>.CreateFail(Constants.EntityNotFound);
            }

            var worker = await _dbContext.Workers.Select(t => new Worker
            {
                Id = t.Id,
                Permissions = t.Permissions

            }).FirstOrDefaultAsync(t => t.Id == workerId);
            if (worker == null || worker.IsDeleted || !worker.HasPermission("Order.CanComplete"))
            {
                return Result<ActiveShiftDto>.CreateFail(Constants.WorkerDoesntHavePermission);
            }

            if (order.Closed != DateTime.MinValue)
            {
                return Result<ActiveShiftDto>.CreateFail(Constants.CannotUpdateOrCloseOrderOrderAlreadyClosed);
            }

            if (order.ExternalPaymentStatus == ExternalPaymentStatus.Closed)
            {
                return Result<ActiveShiftDto>.CreateFail(Constants.OrderHasExternalPayment);
            }

            var hasServices = order.HasService && await _dbContext.OrderServiceItems.AnyAsync(t=>t.IsStarted && t.OrderId == orderId);
            if (hasServices)
            {
                return Result<ActiveShiftDto>.CreateFail(Constants.ServiceItemShouldBeStoppedOrTimeLimitShouldBeEnded);
            }

            var validatedResult = await _shiftService.GetAppropriateShift(workerId);
            if (!validatedResult.IsSuccess)
            {
                return validatedResult;
            }
            var payments = await _dbContext.OrderPayments.Where(t => t.OrderId == orderId).Select(t=>new
            {
                GuidId = t.PaymentMethod.GuidId,
                IsFiscal = t.PaymentMethod.IsFiscal
            }).ToListAsync();
            // A payment using the method with this fixed GuidId is only allowed once the order's
            // ExternalPaymentStatus is Paid.
            if (payments.Any(t =>
                    t.GuidId == "C4AAD2B3-8D99-4BD2-9647-8806136556CF") &&
                order.ExternalPaymentStatus != ExternalPaymentStatus.Paid)
            {
                return Result<ActiveShiftDto>.CreateFail(Constants.UnableCompleteOrder_QuavonoOrderPaymentSelectedButNotPayed);
            }

            // Conversely, a Paid external status forbids any other fiscal payment method on the
            // order.
            if (order.ExternalPaymentStatus == ExternalPaymentStatus.Paid)
            {
                if (payments
                    .Any(t => t.IsFiscal && t.GuidId != "C4AAD2B3-8D99-4BD2-9647-8806136556CF"))
                {
                    return Result<ActiveShiftDto>.CreateFail(Constants.UnableSendFiskal_CurrentOrderHasQuavonoPayedState);
                }
            }
            return validatedResult;
        }
        /// <summary>
        /// Makes payments plus prepayments, less change, equal the total by adjusting the lowest-Id
        /// payment. Example: total 100, payments 80, prepayment 10, change 0 gives 90, so the first
        /// payment rises by 10 to 90. With payments 120 and change 20 the net is 100 and nothing
        /// changes. With an overpayment of 110 and no change, the first payment drops by 10.
        /// </summary>
        private async Task FillPaymentsDefaultValue(Order order, decimal prePaymentTotal)
        {
            var totalDto = order.CalculateTotals();

            var paymentAmount = order.OrderPayments.Sum(t => t.PaymentAmount) + prePaymentTotal;

            if (paymentAmount - order.Change == totalDto.Total)
            {
                return;
            }

            // With no payments, one row with the default method and zero amount is added, and the
            // step below gives it the whole difference.
            if (order.OrderPayments.Any() == false)
            {
                var payment = await _dbContext.PaymentMethods.FirstOrDefaultAsync(t =>
                    t.GuidId == "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37");

                order.OrderPayments.Add(new OrderPayment
                {
                    PaymentMethodId = payment.Id,
                    OrderId = order.Id
                });
            }

            order.OrderPayments.OrderBy(t => t.Id).First().PaymentAmount += totalDto.Total - (paymentAmount - order.Change);
        }

        /// <summary>
        /// Loads the tracked orders whose UnionedMainOrderId points to this order, excluding the
        /// order itself; their changes are saved by CompleteOrder's SaveChangesAsync, not here.
        /// </summary>
        private async Task CompleteUnionedOrder(Order order)
        {
            var unionedOrders = await _dbContext.Orders.Where(f => f.IsUnioned && f.UnionedMainOrderId == order.Id && order.Id != f.Id)
                .ToListAsync();

            foreach (var unionedOrder in unionedOrders)
            {
                unionedOrder.Complete(order.WorkerCloseId);
                unionedOrder.WorkerShiftId = order.WorkerShiftId;
                unionedOrder.OrderStatus = order.OrderStatus;
            }
        }
    }
}
