/*
 * Checks an order create-or-update request against the stored order and database state, and
 * returns the first failing Result or Result.Success. Validate runs its checks in a fixed order.
 * Value ranges come first. Then, for an existing order (OrderId > 0), SetOrder loads a trimmed
 * ValidatingOrder into the _order field. Later helpers read that field instead of querying again,
 * and the ones that dereference it are only reached once the load has succeeded. Because _order is
 * instance state that each call resets, one instance serves one validation at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using TelviDor.Shared.DTO;

namespace Telvidor.Application.Services
{
    internal class OrderValidateService : IOrderValidator
    {
        /// <summary>
        /// Snapshot of the stored order being updated. It stays null for a new order (OrderId 0 or
        /// below) or when no row matches the id.
        /// </summary>
        private ValidatingOrder _order = null;
        private readonly TelviDorDbContext _dbContext;

        public OrderValidateService(TelviDorDbContext dbContext, ILogger<OrderValidateService> logger)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns on the first rule that fails, so the order of the checks decides which error the
        /// caller sees when several rules are broken.
        /// </summary>
        public async Task<Result> Validate(IOrderCreateDto dto)
        {
            // Cleared so that a snapshot from an earlier call cannot be reused. Without this,
            // SetOrder's same-id shortcut would skip the reload.
            _order = null;
            var result = ValidateMaximumValue(dto);
            if (!result.IsSuccess)
                return result;

            // An id of 0 or below means a new order. Any positive id must exist, otherwise the
            // result is EntityNotFound.
            if (dto.OrderId > 0)
            {
                await SetOrder(dto.OrderId);
                if (_order == null)
                    return Result.CreateFail(Constants.EntityNotFound);
            }

            if (dto.OrderId > 0)
            {
                if (IsOrderCompleted())
                    return Result.CreateFail(Constants.CannotUpdateOrCloseOrderOrderAlreadyClosed);
            }
            else if (dto.OrderType == OrderType.Normal && dto.TableModelId != null && !dto.IsResultOfSpilt)
            {
                // A new normal order bound to a table is rejected if that table already has an
                // order. The exception is a request flagged IsResultOfSpilt, which may share the
                // table.
                if (await _dbContext.HasOrderInCurrentTable(dto.TableModelId.Value))
                    return Result.CreateFail(Constants.CannotCreateOrderTableAlreadyHasOrder);
            }

            // True when any amount-related field differs from the stored order. For example, a
            // stored DiscountPercent of 10 and a requested 15 sets it. Item edits that leave
            // ItemTotal unchanged do not count.
            bool IsOrderChanged = false;

            if (_order != null)
			{
                IsOrderChanged = _order.ServicePercentage != dto.ServicePercentage ||
                                 _order.DiscountPercent != dto.DiscountPercent ||
                                 _order.DiscountAmount != dto.DiscountAmount ||
                                 _order.ItemTotal != dto.ItemTotal;
            }

            // After the cheque is printed, if any ApplicationSetting row enables the lock, only a
            // worker with the named permission may change the amounts. A missing or deleted worker
            // counts as lacking it. _order is non-null here because a missing order has already
            // returned.
            if ( dto.OrderId > 0 && _order.Printed && await _dbContext.ApplicationSetting.AnyAsync(t => t.LockOrderAfterChequePrinted) )
            {
                // Projects only the fields the permission check needs rather than loading the
                // whole worker row.
                var user = await _dbContext.Workers.Select(t => new Worker { Id = t.Id, Permissions = t.Permissions, IsDeleted = t.IsDeleted })
                    .FirstOrDefaultAsync(t => t.Id == dto.WorkerId);

                if ((user == null || user.IsDeleted || !user.HasPermission("Order.CanModifyOrderBeignOrderLocked")) && IsOrderChanged)
                    return Result.CreateFail(Constants.UnableChangedOrder_PreCheked);
			}

            // An online order may not change its amounts unless it has delivery details.
            if (dto.OrderId > 0 && _order.IsOnlineOrder && !_order.HasDeliveryAggregator && IsOrderChanged)
                return Result.CreateFail(Constants.UnableUpdateOnlineOrder);

            if (!await IsOrderChangeValid(dto))
                return Result.CreateFail(Constants.ChangeIsGreaterThanCashPayment);

            // The label check applies to new and existing orders alike.
            result = await AreOrderItemsValidByLabel(dto.OrderItems);

            if (!result.IsSuccess)
                return result;

            if (dto.OrderId > 0 )
            {
                if (!await IsValidRestoredOrderOnAddingNewOrderItems(dto))
                    return Result.CreateFail(Constants.RestoredOrderCannotAddNewItems);
            }

            // An order already sent to tax cannot be updated.
            if (dto.OrderId > 0 && IsCurrentOrderFiskal())
                return Result.CreateFail(Constants.CurrentOrderIsFiskalAndCannotBeUpdated);


            if (dto.InstantlyCompleteOrder)
            {
                if (await IsServiceStartedState(dto))
                    return Result.CreateFail(Constants.OrderServiceIsStartedState);
            }

            // Any linked pre-order must still be in the Created state.
            if (await IsPreOrderAcceptedOrCanceledState(dto))
                return Result.CreateFail(Constants.PreOrderAlreadyAccepted);

            if (dto.OrderId > 0 && !IsProductGroupIdValid(dto))
                return Result.CreateFail(Constants.ForbiddenChangeProductGroupId);

            // The minimum time limit applies only to a new order whose service starts immediately.
            // A 4-minute limit fails and a 5-minute limit passes.
            if (dto.OrderId == 0 && dto.Service != null && dto.Service.IsStarted)
            {
                if (dto.Service.TimeLimit != null && dto.Service.TimeLimit < TimeSpan.FromMinutes(5))
                    return Result.CreateFail(Constants.UnableSetService_MinimumTimeLimit5Minutes);
            }

            // While an external payment for the order is in progress or accepted, an ordinary save
            // may not change the amounts. It may also use nothing except exactly one payment whose
            // method is the one matched by the fixed GuidId.
            if ( !dto.InstantlyCompleteOrder && 
                dto.OrderId > 0 &&
                 ( _order.ExternalPaymentStatus == ExternalPaymentStatus.QuavonoOrderPaymentAccepted || _order.ExternalPaymentStatus == ExternalPaymentStatus.QuavonoOrderPaying) )
            {
                var emptyTypePaymentMethod = await _dbContext.PaymentMethods
                    .Where( t => t.GuidId == "C4AAD2B3-8D99-4BD2-9647-8806136556CF")
                    .Select(t => new { t.Id }).FirstOrDefaultAsync();

                bool PaidOnlyByEmptyPayment = dto.OrderPayments.Count() == 1 && dto.OrderPayments.First().PaymentMethodId == emptyTypePaymentMethod.Id;

                if (_order.ServicePercentage != dto.ServicePercentage ||
                                 _order.DiscountPercent != dto.DiscountPercent ||
                                 _order.DiscountAmount != dto.DiscountAmount ||
                                 _order.ItemTotal != dto.ItemTotal ||
                                 !PaidOnlyByEmptyPayment)
                    return Result.CreateFail(Constants.UnableChangeOrder_OrderIsBlocked);
            }

            // Only when user send order to pos service then check for payment methods
            if ( dto.InstantlyCompleteOrder && dto.OrderPayments != null && dto.OrderPayments.Any() && !dto.OrderType.HasFlag(OrderType.WebBackend_SaveToOpenOrderOnly) )
            {
                // Only payments with a positive amount count, so a zero-amount entry of that
                // method does not trigger the check. The sequence is deferred and is evaluated
                // inside the AnyAsync queries below.
                var paymentMethodsIdList = dto.OrderPayments.Where(t => t.PaymentAmount > 0M).Select(t => t.PaymentMethodId);

                if ( await _dbContext.PaymentMethods.AnyAsync(t => paymentMethodsIdList.Contains(t.Id) && t.GuidId == "C4AAD2B3-8D99-4BD2-9647-8806136556CF") )
                {
                    // Completing with that payment method requires an existing order whose
                    // external status is already accepted.
                    if (dto.OrderId == 0 || _order.ExternalPaymentStatus != ExternalPaymentStatus.QuavonoOrderPaymentAccepted)
                        return Result.CreateFail(Constants.UnableCompleteOrder_QuavonoOrderPaymentSelectedButNotPayed);

                    var res = await _dbContext.PaymentMethods.AnyAsync(t => paymentMethodsIdList.Contains(t.Id) && t.IsFiscal);

                    // Reaching this line means the status is accepted. The check therefore fails
                    // whenever any positive-amount payment uses a fiscal method.
                    if (_order.ExternalPaymentStatus == ExternalPaymentStatus.QuavonoOrderPaymentAccepted && res)
                        return Result.CreateFail(Constants.UnableSendFiskal_CurrentOrderHasQuavonoPayedState);
                }
            }

            // A loyalty discount requires Tilla to be set.
            if (dto.LoyaltyDiscount > 0M && dto.Tilla == null)
                return Result.CreateFail(Constants.LoyaltyDiscountHasValueButTillaIsNull);

            return Result.Success;
        }

        /// <summary>
        /// Closed holds DateTime.MinValue while the order is open, and any other value counts as
        /// completed.
        /// </summary>
        private bool IsOrderCompleted()
            => _order.Closed != DateTime.MinValue;


        /// <summary>
        /// Skips the label lookup when none of the products uses labels. Otherwise it gathers
        /// labels only from new items (OrderItemId 0), so already saved items are not checked
        /// again, and CurrentLabelsAlreadUsed supplies the result.
        /// </summary>
        private async Task<Result> AreOrderItemsValidByLabel(IEnumerable<TelviDor.Shared.DTO.OrderitemDto> orderItems)
        {
            var productsId = orderItems.Select(t => t.ProductId).Distinct();

            // The matching ids are loaded only to see whether there are any.
            if ((await _dbContext.Products.Where(f => productsId.Contains(f.Id) && f.UseLabel)
                .Select(f => f.Id).ToListAsync()).Count == 0)
                return Result.Success;

            var labels = orderItems.Where(t => t.OrderItemId == 0).SelectMany(t => t.GetLabels()).ToArray();

            return await _dbContext.CurrentLabelsAlreadUsed(labels);
        }

        private bool IsCurrentOrderFiskal()
            => _order.SendedToTax;


        /// <summary>
        /// For a restored order whose worker shift has closed, item counts per product may stay the
        /// same or shrink but not grow. The requested total per product is compared with the stored
        /// sum. For example, 3 stored of product 7 against a request of 2 + 2 = 4 returns false.
        /// </summary>
        private async Task<bool> IsValidRestoredOrderOnAddingNewOrderItems(IOrderCreateDto orderCreateDto)
        {
            if ( !_order.Restored || _order.WorkerShiftClosedAt == DateTime.MinValue )
                return true;

            foreach(var grouped in orderCreateDto.OrderItems.GroupBy(x => x.ProductId) )
            {
                var count = grouped.Sum(x => x.Count);

                if (await _dbContext.OrderItems.Where(z => z.ProductId == grouped.Key && z.OrderId == orderCreateDto.OrderId).SumAsync(f => f.Count) < count)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only matters when completing an order with change due. Cash paid in the request plus the
        /// cash prepayments of the linked pre-order must exceed the change. Cash 50 plus a
        /// prepayment of 20 against change of 30 passes. Cash 10 with no prepayment against change
        /// of 10 fails, because the comparison is strict.
        /// </summary>
        private async Task<bool> IsOrderChangeValid(IOrderCreateDto order)
        {
            if (order.InstantlyCompleteOrder && order.Change > 0M)
            {
                decimal preOrderPrepaymentCashAmount = 0M;

                int? preOrderId = order.PreOrderId;

                // For an existing order, the pre-order is found through its OrderId link,
                // replacing any PreOrderId in the request. If no row is linked, the id becomes
                // null and no prepayment is added.
                if (order.OrderId > 0)
                {
                    preOrderId = (await _dbContext.PreOrders.FirstOrDefaultAsync(z => z.OrderId == order.OrderId))?.Id;
                }

                if (preOrderId != null)
                {
                    var preOrderPrepayments = await _dbContext.GetAcceptedOrCreatedPreOrderPrepayments(preOrderId.Value);

                    preOrderPrepaymentCashAmount = preOrderPrepayments.Where(t => t.PaymentType == PaymentType.Cash).Sum(t => t.Amount);
                }

                var cash = order.OrderPayments.Where(t => t.PaymentType == PaymentType.Cash).Sum(t => t.PaymentAmount) + preOrderPrepaymentCashAmount;

                return cash > order.Change;
            }

            return true;
        }

        /// <summary>
        /// An existing order checks its stored service items, while a new order looks at the
        /// service sent in the request.
        /// </summary>
        private async Task<bool> IsServiceStartedState(IOrderCreateDto orderCreateDto)
        {
            if (orderCreateDto.OrderId > 0)
                return await _dbContext.OrderServiceItems.AnyAsync(t => t.OrderId == orderCreateDto.OrderId && t.IsStarted);

            return orderCreateDto.Service != null && orderCreateDto.Service.IsStarted;
        }

        private async ValueTask<bool> IsPreOrderAcceptedOrCanceledState(IOrderCreateDto orderCreateDto)
        {
            // Null and 0 both mean no pre-order.
            if (orderCreateDto.PreOrderId == null || orderCreateDto.PreOrderId == 0)
                return false;

            // An id with no matching row gives false, so only an existing pre-order outside the
            // Created state blocks the request.
            return await _dbContext.PreOrders.AnyAsync(t => t.Id == orderCreateDto.PreOrderId && t.State != PreOrderState.Created);
        }

        /// <summary>
        /// A requested ProductGroupId of 0 is read as null. An order stored without a group accepts
        /// any value, while one stored with a group must receive the same group. For example,
        /// stored 4 with a request of 0 fails.
        /// </summary>
        private bool IsProductGroupIdValid(IOrderCreateDto orderCreateDto)
        {
            if ( orderCreateDto.OrderId == 0 )
                return true;

            var productGroupIdFromOrder = orderCreateDto.ProductGroupId == 0 ? null : orderCreateDto.ProductGroupId;

            var productGroupId = _order.ProductGroupId;

            if ( productGroupId == null )
                return true;

            return  productGroupId == productGroupIdFromOrder;
        }

        /// <summary>
        /// Skips the query when the same order is already loaded, and leaves _order null when no
        /// row matches. WorkerShiftClosedAt falls back to MinValue when the order has no shift.
        /// </summary>
        private async Task SetOrder(int id)
        {
            if (_order != null && _order.Id == id)
                return;

            var order = await _dbContext.Orders.Where(t => t.Id == id).Select(t => new ValidatingOrder()
            {
                Id = t.Id,
                ProductGroupId = t.ProductGroupId,
                Closed = t.Closed,
                WorkerShiftClosedAt = t.WorkerShiftId == null ? DateTime.MinValue : t.WorkerShift.Closed,
                SendedToTax = t.SendedToTax,
                ExternalPaymentStatus = t.ExternalPaymentStatus,
                Printed = t.ChequePrinted,
                Restored = t.Restored,
                DiscountAmount = t.DiscountAmount,
                DiscountPercent = t.DiscountPercent,
                ServicePercentage = t.ServicePercentage,
                ItemTotal = t.ItemTotal,
                IsOnlineOrder = t.OnlineOrderId != null,
                HasDeliveryAggregator = t.DeliveryDetail != null
            }).FirstOrDefaultAsync();

            _order = order;
        }

        /// <summary>
        /// Caps every money amount at 9,999,999,999 and item counts at 999,999,999, and equal
        /// values pass: a Total of 9,999,999,999 passes and 10,000,000,000 fails. Null item or
        /// payment lists are skipped.
        /// </summary>
        private Result ValidateMaximumValue(IOrderCreateDto orderCreateDto)
        {
            if (new List<decimal>() { orderCreateDto.Total, orderCreateDto.ItemTotal, orderCreateDto.ServiceItemCost, orderCreateDto.TotalDiscount, orderCreateDto.DeliverPrice, orderCreateDto.Change }
              .Any(f => f > 9_999_999_999))
                return Result.CreateFail(Constants.OrderValueExceededMaximumValue);

            if (orderCreateDto.OrderItems != null)
            {
                if (orderCreateDto.OrderItems.Any(f => f.Total > 9_999_999_999 || f.Count > 999_999_999))
                    return Result.CreateFail(Constants.OrderValueExceededMaximumValue);
            }

            if (orderCreateDto.OrderPayments != null)
            {
                if (orderCreateDto.OrderPayments.Any(f => f.PaymentAmount > 9_999_999_999))
                    return Result.CreateFail(Constants.OrderValueExceededMaximumValue);
            }

            return Result.Success;
        }
    }
}
