/*
 * Creates and updates call-center orders inside one database transaction. The order is first
 * created or updated locally, then the customer and address are resolved, and then the order is
 * passed to the call-center handler. Finally an outbox row with the order id, the handler's order
 * id and a version is saved, and the transaction is committed. An in-memory cache keyed by the
 * request's IdempotencyId keeps the local result after a successful commit, so a repeated request
 * skips the local create or update step. Any failure before commit leaves the transaction
 * uncommitted, and disposing it rolls back every change, including the earlier local save.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Result = TelviDor.Shared.Responses.Result;
using Microsoft.EntityFrameworkCore;
using TelviDor.WebApi.Services.CallCenter;
using System.Linq;

namespace TelviDor.WebApi.Services
{
    public class CallCenterOrderManager : ICallCenterOrderManager
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IMemoryCache _memoryCache;
        private readonly IOrderCreateService _orderCreateService;
        private readonly IOrderUpdateService _orderUpdateService;
        private readonly ICallCenterOrderHandler _callCenterOrderHandler;
        private readonly ICustomerHandleService _customerHandleService;
        private readonly ILogger<CallCenterOrderManager> _logger;

        public CallCenterOrderManager(TelviDorDbContext dbContext,
            IMemoryCache memoryCache,
            IOrderCreateService orderCreateService,
            IOrderUpdateService orderUpdateService,
            ICallCenterOrderHandler callCenterOrderHandler,
            ICustomerHandleService customerHandleService,
            ILogger<CallCenterOrderManager> logger)
        {
            _dbContext = dbContext;
            _memoryCache = memoryCache;
            _orderCreateService = orderCreateService;
            _orderUpdateService = orderUpdateService;
            _callCenterOrderHandler = callCenterOrderHandler;
            _customerHandleService = customerHandleService;
            _logger = logger;
        }

        public async Task<ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>> CreateOrder(
            CompleteCallCenterOrderDto completeCallCenterOrderDto)
        {
            // The transaction covers the local changes, the outbox insert and every
            // SaveChangesAsync here; returning before CommitAsync lets await using dispose it
            // uncommitted, which rolls them back.
            await using var transaction = await _dbContext.Database.BeginTransactionAsync();
            try
            {
                // First we try to get from cache
                var existedOrder = _memoryCache.Get<IOrderResponse>(completeCallCenterOrderDto.IdempotencyId);
                // Records whether this call produced the value, so only a fresh result is written
                // to the cache and a cached one is not set again.
                bool addtoCache = existedOrder == null;
                // If we do not have it in cache. It means that we have not yet created.
                if (existedOrder == null)
                {
                    var createdOrderResult = await _orderCreateService.CreateOrder(completeCallCenterOrderDto);

                    if (!createdOrderResult.IsSuccess)
                    {
                        _logger.LogError("Error while try to create order locally {ErrorCode}",
                            createdOrderResult.ErrorCode);
                        // Returned unchanged, so the caller gets the create service's own error
                        // code.
                        return createdOrderResult;
                    }

                    // There we are updating order status
                    var createdOrder =
                        await _dbContext.Orders.FindAsync(createdOrderResult.Value.OrderId);

                    // This save runs inside the open transaction, so the status and FoodPointId
                    // change is undone if the handler or outbox step later fails.
                    createdOrder.OrderStatus = OrderStatus.Creating;
                    createdOrder.FoodPointId = completeCallCenterOrderDto.FoodPointId;
                    await _dbContext.SaveChangesAsync();

                    existedOrder = createdOrderResult.Value;
                }

                // Then we are getting (create/update ) customer and address
                var customerAndAddress =
                    await _customerHandleService.HandleCustomer(completeCallCenterOrderDto.CustomerOrderDto);

                // Runs for both fresh and cached results: on a cache hit only the local create is
                // skipped, while customer handling, this call and a new outbox row happen again.
                // The last argument is true here and false in UpdateOrder.
                var handleOrderResult = await _callCenterOrderHandler.HandleOrder(existedOrder.OrderId, customerAndAddress,
                    completeCallCenterOrderDto.CommentToKitchen, completeCallCenterOrderDto.IdempotencyId, true);

                if (!handleOrderResult.IsSuccess)
                {
                    return ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(
                        handleOrderResult.ErrorCode, handleOrderResult.Message);
                }

                // A created order always gets outbox version 1, while updates use the version
                // derived from LastAppliedVersion.
                _dbContext.CallCenterOrdersOutbox.Add(new CallCenterOrderOutbox
                {
                    CreatedAt = DateTime.Now,
                    OrderId = existedOrder.OrderId,
                    WebEvnovikOrderId = handleOrderResult.Value.OrderId,
                    Version = 1
                });

                // The outbox row is saved before commit, so it becomes visible together with the
                // order changes.
                await _dbContext.SaveChangesAsync();
                await transaction.CommitAsync();
                if (addtoCache)
                {
                    _memoryCache.Set(completeCallCenterOrderDto.IdempotencyId, existedOrder);
                }

                return ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>.CreateSuccess(existedOrder);
            }
            catch (Exception e)
            {
                // The exception is not rethrown; execution falls through to the generic failure
                // below, and the transaction is rolled back when it is disposed.
                _logger.LogError(e, "Error while create call center order");
            }

            return ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(Constants.SomethingWentWrong);
        }

        public async Task<ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>> UpdateOrder(
            CompleteCallCenterOrderDto completeCallCenterOrderDto)
        {
            await using var transaction = await _dbContext.Database.BeginTransactionAsync();

            try
            {
                // If it is quavono cannot update order
                var isQuavono = await _dbContext.OrderPayments
                    .Where(t => t.OrderId == completeCallCenterOrderDto.OrderId)
                    .AnyAsync(t => t.PaymentMethod.GuidId == "C4AAD2B3-8D99-4BD2-9647-8806136556CF",
                        CancellationToken.None);

                // An order with any payment whose method matches the fixed GuidId is refused
                // before anything is changed, and the caller gets Constants.QuavonoError.
                if (isQuavono)
                {
                    _logger.LogError("Рахмат заказ не может быть изменен");
                    return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(Constants
                        .QuavonoError);
                }

                // First we try to get from cache
                var existedOrder = _memoryCache.Get<UpdatedOrderResponse>(completeCallCenterOrderDto.IdempotencyId);
                bool addtoCache = existedOrder == null;

                // If we do not have it in cache. It means that we have not yet updated
                if (existedOrder == null)
                {
                    // Only LastAppliedVersion is read, and the next version is one higher: a
                    // stored 3 gives AppliedVersion 4, which goes to the update service and later
                    // into the outbox row.
                    var lastAppliedVersion = await _dbContext.Orders.Where(t => t.Id == completeCallCenterOrderDto.OrderId)
                        .Select(t => t.LastAppliedVersion).FirstOrDefaultAsync();

                    completeCallCenterOrderDto.AppliedVersion = lastAppliedVersion + 1;

                    // The second argument is passed as null.
                    var updatedOrderResult = await _orderUpdateService.UpdateOrder(completeCallCenterOrderDto, null);

                    if (!updatedOrderResult.IsSuccess)
                    {
                        _logger.LogError("Error while try to update order locally {ErrorCode}",
                            updatedOrderResult.ErrorCode);
                        return updatedOrderResult;
                    }


                    // As in CreateOrder, the result is cached only after commit, so a retry after a
                    // rolled-back attempt applies the local update again.
                    existedOrder = updatedOrderResult.Value;
                }

                // Then we are getting (create/update ) customer and address
                var customerAndAddress =
                    await _customerHandleService.HandleCustomer(completeCallCenterOrderDto.CustomerOrderDto);


                // As in CreateOrder, the handler runs even when the update result came from the
                // cache.
                var handleOrderResult = await _callCenterOrderHandler.HandleOrder(existedOrder.OrderId, customerAndAddress,
                    completeCallCenterOrderDto.CommentToKitchen, completeCallCenterOrderDto.IdempotencyId,
                    false);

                if (!handleOrderResult.IsSuccess)
                {
                    return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(
                        handleOrderResult.ErrorCode, handleOrderResult.Message);
                }

                // The version comes from the result's AppliedVersion, not from the DTO.
                _dbContext.CallCenterOrdersOutbox.Add(new CallCenterOrderOutbox
                {
                    CreatedAt = DateTime.Now,
                    OrderId = existedOrder.OrderId,
                    Version = existedOrder.AppliedVersion,
                    WebEvnovikOrderId = handleOrderResult.Value.OrderId
                });

                await _dbContext.SaveChangesAsync();
                await transaction.CommitAsync();
                if (addtoCache)
                {
                    _memoryCache.Set(completeCallCenterOrderDto.IdempotencyId, existedOrder);
                }

                return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateSuccess(existedOrder);
            }
            catch (Exception e)
            {
                // Falls through to the same generic failure as CreateOrder.
                _logger.LogError(e, "Error while update call center order");
            }

            return ResultWithError<UpdatedOrderResponse, CreatedOrUpdatedErrorResult>.CreateFail(Constants
                .SomethingWentWrong);
        }
    }
}
