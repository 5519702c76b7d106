/*
 * Forwards call-center order operations to an external synchronization service and turns its
 * replies into Result values. Most methods pass their arguments straight to the order API service
 * and map success or failure, while AssignOrder also turns network exceptions into timeout or
 * connectivity codes. HandleOrder does the most work: it loads an order with its items and
 * payments from the database and swaps local worker and product ids for their ArticulId values. It
 * then sends that snapshot as a create or an update and, on success, writes the id returned by the
 * service back into the order's ArticulId.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using Telvidor.Application.Contract.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace TelviDor.WebApi.Services.CallCenter
{
    public class CallCenterOrderHandler:ICallCenterOrderHandler
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<CallCenterOrderHandler> _logger;
        private readonly ISynchronizationApiClient _synchronizationApiClient;
        private readonly ISynchronizationOrderApiService _callCenterOrderApiService;

        public CallCenterOrderHandler(TelviDorDbContext dbContext, ILogger<CallCenterOrderHandler> logger, ISynchronizationApiClient synchronizationApiClient, ISynchronizationOrderApiService callCenterOrderApiService)
        {
            _dbContext = dbContext;
            _logger = logger;
            _synchronizationApiClient = synchronizationApiClient;
            _callCenterOrderApiService = callCenterOrderApiService;
        }

        /// <summary>
        /// The catch order matters: the filtered HttpRequestException clause, whose inner exception
        /// is a TimeoutException, must come before the plain HttpRequestException clause, or
        /// timeouts would be reported as missing connectivity.
        /// </summary>
        public async Task<Result> AssignOrder(IEnumerable<int> orderIdList, int courierId, DateTime dateTime)
        {
            try
            {
                var request = new CallCenterAttachOrderRequest()
                {
                    CourierId = courierId,
                    OrderIdList = orderIdList,
                    Date = dateTime
                };

                var apiResult = await _callCenterOrderApiService.AssignOrder(request);
                // A rejected request yields a generic failure message and does not carry the
                // service's error code.
                return apiResult.Success? Result.Success : Result.CreateFail("Something went wrong");
            }
            catch (HttpRequestException e) when (e.InnerException is TimeoutException)
            {
                return Result<Result>.CreateFail(Constants.RequestTimeout, "Сервер не отвечает (таймаут)");
            }
            catch (TaskCanceledException)
            {
                return Result<Result>.CreateFail(Constants.RequestTimeout, "Сервер долго не отвечает (возможен таймаут)");
            }
            catch (HttpRequestException)
            {
                return Result<Result>.CreateFail(Constants.NoInternetConnection, "нет соединения с интернетом");
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, "Ошибка при попытке привязать курьера");
            }

            return Result.CreateFail(Constants.SomethingWentWrong);
        }

        /// <summary>
        /// Has no exception handling, so network errors reach the caller; a rejected request
        /// becomes ExternalServerError with the service's error text.
        /// </summary>
        public async Task<Result> UnAssignOrder(IEnumerable<int> orderIdList)
        {
            var apiResult = await _callCenterOrderApiService.UnAssignOrder(orderIdList);
            
            if(apiResult.Success)
                return Result.Success;
            return Result.CreateFail(Constants.ExternalServerError, apiResult.Error);
        }

        public async Task<Result<CallCenterOrderResponse>> HandleOrder(int orderId, CustomerAndAddress customerAndAddress, string commentToKitchen, string idempotencyKey, bool isNewOrder)
        {
            // The entity comes back tracked by the context, which lets its ArticulId be updated
            // and saved at the end.
            var order = await _dbContext.Orders.FindAsync(orderId);


            // Loads every worker's local Id paired with its ArticulId, used to translate the
            // creator and closer ids of the order.
            var workers = await _dbContext.Workers.Select(t => new { t.Id, t.ArticulId })
                                            .ToDictionaryAsync(t => t.Id, t => t.ArticulId);


            workers.TryGetValue(order.WorkerCreateId ?? 0, out var createdId);
            workers.TryGetValue(order.WorkerCloseId ?? 0, out var closedId);

            var customer = new CustomerDto()
            {
                PhoneNumber = customerAndAddress.PhoneNumber,
                FIO = customerAndAddress.CustomerName
            };

            // Id carries the order's current ArticulId, and Version carries LastAppliedVersion,
            // the version last applied to this order.
            var fromCallCenterOrder = new FromCallCenterOrder()
            {
                CreatedAt = order.Created,
                Customer = customer,
                Id = order.ArticulId,
                DeliverPrice = order.DeliverPrice,
                DiscountAmount = order.DiscountAmount,
                DeliveryPriceIncluded = order.DeliveryPriceIncluded,
                DiscountPercent = order.DiscountPercent,
                OrderNumber = order.OrderNumber,
                OrderType = (int)order.OrderType,
                PayedTotal = order.Total,
                Total = order.ItemTotal,
                TotalDiscount = order.TotalDiscount,
                ToCompanyId = order.FoodPointId,
                WorkerClosedId = closedId == default ? null : closedId,
                WorkerCreatedId = createdId == default ? null : createdId,
                KitchenComment = commentToKitchen,
                ChequeComment = order.Comment,
                IdempotencyId = idempotencyKey,
                Version = order.LastAppliedVersion
            };

            // CustomerAddressId is nullable, so the address is attached only when it has a value;
            // the ?? fallback inside never takes effect.
            if (customerAndAddress.CustomerAddressId != default)
                fromCallCenterOrder.CustomerAddress = new CustomerAddressDto()
                {
                    Id = customerAndAddress.CustomerAddressId ?? default,
                    Address = customerAndAddress.Address
                };


            // The projection runs in the database, swapping the item's worker and product for
            // their ArticulId values; UseInServicePercentage is sent as true for every item.
            var orderItems = await _dbContext.OrderItems.Where(t => t.OrderId == orderId).Select(item => new CallCenterOrderItem()
            {
                Count = item.Count,
                WorkerId = item.WorkerId.HasValue ? item.Worker.ArticulId : (int?)null,
                CreatedAt = item.Created,
                Id = item.Id,
                OrderId = item.OrderId,
                Price = item.Price,
                ProductId = item.Product.ArticulId,
                Total = item.Total,
                UseInServicePercentage = true,
                WorkerPercent = item.WorkerPercent,
                ArticulId = item.ArticulId
            }).ToListAsync();


            // Payments identify their method by the payment method's GuidId rather than its local
            // id.
            fromCallCenterOrder.OrderPayments = await _dbContext.OrderPayments.Where(t => t.OrderId == orderId)
                                                          .Select(x => new CallCenterOrderPayment()
                                                          {
                                                              Id = x.Id,
                                                              OrderId = x.OrderId,
                                                              PaymentAmount = x.PaymentAmount,
                                                              PaymentMethodGuidId = x.PaymentMethod.GuidId,
                                                          })
                                                          .ToListAsync();

                

            fromCallCenterOrder.OrderItems = orderItems;
            // Logs the full outgoing payload, including the customer's phone number and name.
            _logger.LogInformation(JsonConvert.SerializeObject(fromCallCenterOrder));

            ResponseResult<CallCenterOrderResponse> apiResponse;

            // An update is addressed by the order's current ArticulId, the same id that a
            // successful create returns and that is saved below.
            if (isNewOrder)
                apiResponse = await _synchronizationApiClient.CreateOrder(fromCallCenterOrder);
            else
                apiResponse = await _synchronizationApiClient.UpdateOrder(order.ArticulId, fromCallCenterOrder);


            // An unset error code from the service falls back to ExternalServerError; the local
            // order is left unchanged.
            if (!apiResponse.Success)
                return Result<CallCenterOrderResponse>.CreateFail(apiResponse.ErrorCode == default ? Constants.ExternalServerError : apiResponse.ErrorCode, apiResponse.Error);

            

            // Marks only ArticulId as modified, but SaveChangesAsync also saves any other pending
            // changes tracked by the same context.
            order.ArticulId = apiResponse.Value.OrderId; //Обновляем id заказа
            _dbContext.Entry(order).Property(f => f.ArticulId).IsModified = true;
            await _dbContext.SaveChangesAsync();
            return Result<CallCenterOrderResponse>.CreateSuccess(apiResponse.Value);
        }

        /// <summary>
        /// Passes the request's OrderId alongside the whole request and returns the service's
        /// Result unchanged.
        /// </summary>
        public Task<Result> OrderCompleted(OrderCompletedRequest orderCompletedRequest)
            => _callCenterOrderApiService.OrderCompleted(orderCompletedRequest.OrderId, orderCompletedRequest);

        /// <summary>
        /// A failure keeps only the service's error code and drops its message; OrderReady below
        /// maps its reply the same way.
        /// </summary>
        public async Task<Result> TookByCourier(int orderArticulId)
        {
            var res = await _callCenterOrderApiService.TookByCourier(orderArticulId);
            return res.Success ? Result.Success : Result.CreateFail(res.ErrorCode);
        }

        public async Task<Result> OrderReady(ExternalOrderReadyDto externalOrderReadyDto)
        {
            var res = await _callCenterOrderApiService.OrderReady(externalOrderReadyDto);
            return res.Success ? Result.Success : Result.CreateFail(res.ErrorCode);
        }
        
    }
}
