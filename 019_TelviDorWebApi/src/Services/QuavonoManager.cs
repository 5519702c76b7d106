/*
 * Coordinates orders with the Quavono payment provider. Most public methods first load what they
 * need through the database context and check the order and its related records. They then call
 * the synchronization order API service and turn its response into a Result. Every provider call
 * sits in a similar ladder of catch clauses, so a timeout, a cancelled task, a connection failure
 * or any other exception becomes a fail result instead of propagating. Only CancelPayment and
 * UpdateStatus write to the database, and only after the provider answers. GetOrder prepares the
 * mapped order for the creation calls, and RequestStatus is shared by both status methods.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Mapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services
{
    /// <summary>
    /// Implements IQuavonoManager over one injected database context, so entities loaded in a
    /// method are tracked and saved by that same context.
    /// </summary>
    public class QuavonoManager : IQuavonoManager
    {
        /// <summary>
        /// Used for reads by most methods, and in CancelPayment and UpdateStatus for tracking
        /// changes that are saved after the provider call.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<QuavonoManager> _logger;
        /// <summary>
        /// Consulted only in SendSms, where call-center mode lifts the need for a provider order
        /// record.
        /// </summary>
        private readonly IApplicationStateProvider _applicationStateProvider;
        private readonly ISynchronizationOrderApiService _synchronizationOrderApiService;
        /// <summary>
        /// Used only by GetOrder, to turn an order entity into the OrderDto that the provider API
        /// calls take.
        /// </summary>
        private readonly ISynchronizationBuilderV2 _synchronizationBuilderV2;

        public QuavonoManager(TelviDorDbContext dbContext, ILogger<QuavonoManager> logger, IApplicationStateProvider applicationStateProvider, ISynchronizationOrderApiService synchronizationOrderApiService, ISynchronizationBuilderV2 synchronizationBuilderV2)
        {
            _dbContext = dbContext;
            _logger = logger;
            _applicationStateProvider = applicationStateProvider;
            _synchronizationOrderApiService = synchronizationOrderApiService;
            _synchronizationBuilderV2 = synchronizationBuilderV2;
        }


        /// <summary>
        /// Создает заказ в quavono services
        /// </summary>
        public async Task<Result<QuavonoOrderDto>> CreateQuavonoOrder(int orderId)
        {
            // Looks first for a provider order already recorded locally for this order;
            // SynchronizationOrderId comes from the related order's ArticulId.
            var quavonoOrderDto = await _dbContext.QuavonoOrders
                .Where(t => t.OrderId == orderId)
                .Select(f => new QuavonoOrderDto()
                {
                    EvnovikOrderId = f.EvnovikOrderId,
                    CheckoutUrl = f.CheckoutUrl,
                    QuavonoOrderId = f.QuavonoOrderId,
                    SynchronizationOrderId = f.Order.ArticulId,
                    ShortLink = f.ShortLink,
                })
                .FirstOrDefaultAsync();

            // A stored record ends the method here, so repeated calls for an order that has one
            // return the stored data without contacting the provider.
            if (quavonoOrderDto != null)
            {
                return Result<QuavonoOrderDto>.CreateSuccess(quavonoOrderDto);
            }

            // Reached only when no record exists; the order is loaded with its items and payments
            // and mapped before it is sent.
            var order = await GetOrder(orderId);

            try
            {
                // The provider's value is returned as received; nothing in this method writes it
                // to QuavonoOrders.
                var quavonoOrderResult = await _synchronizationOrderApiService.CreateQuavonoOrder(order);

                // The error code and message of a failed response are passed through unchanged.
                return quavonoOrderResult.Success
                    ? Result<QuavonoOrderDto>.CreateSuccess(quavonoOrderResult.Value)
                    : Result<QuavonoOrderDto>.CreateFail(
                        quavonoOrderResult.ErrorCode, quavonoOrderResult.Error);
            }
            catch (HttpRequestException exception) when (exception.InnerException is TimeoutException)
            {
                // This filtered clause has to come before the plain HttpRequestException clause,
                // which would otherwise take every request exception, so a timeout wrapped as the
                // inner exception gets RequestTimeout rather than NoInternetConnection.
                return Result<QuavonoOrderDto>.CreateFail(Constants.RequestTimeout, "Сервер не отвечает (таймаут)");
            }
            catch (TaskCanceledException)
            {
                // A cancelled task is also reported as a timeout, since HttpClient signals its own
                // timeout with TaskCanceledException.
                return Result<QuavonoOrderDto>.CreateFail(Constants.RequestTimeout, "Сервер долго не отвечает (возможен таймаут)");
            }
            catch (HttpRequestException)
            {
                // Any other request failure is reported as a lost connection.
                return Result<QuavonoOrderDto>.CreateFail(Constants.NoInternetConnection,
                                                         "нет соединения с интернетом");
            }
            catch (Exception exception)
            {
                // Only this last branch logs; the earlier branches return known codes without
                // logging.
                _logger.LogError(exception, "Ошибка при попытки отправки запроса на создании quavono заказа");
                return Result<QuavonoOrderDto>.CreateFail(Constants.SomethingWentWrong, "Что то пошло не так");
            }
        }

        /// <summary>
        /// Оплата quavono заказа
        /// </summary>
        public async Task<Result<QuavonoPaymentResponse>> PayQuavonoOrder(
            QrOrderQuavonoPayment qrOrderQuavonoPayment)
        {
            // QuavonoOrder is loaded because an order without a provider order cannot be paid by
            // one-time code.
            var order = await _dbContext.Orders
                .Include(x => x.QuavonoOrder)
                .FirstOrDefaultAsync(x => x.Id == qrOrderQuavonoPayment.OrderId);

            // A missing order and an order without a provider record both fail with a message
            // only; no error code is given here.
            if (order == null)
            {
                return Result<QuavonoPaymentResponse>.CreateFail(
                    $"Заказ с id {qrOrderQuavonoPayment.OrderId} не найден");
            }

            if (order.QuavonoOrder == null)
            {
                return Result<QuavonoPaymentResponse>.CreateFail(
                    $"Заказ с id {qrOrderQuavonoPayment.OrderId} не найден RAHMATORDER");
            }

            // The payload joins the local order id, the one-time code from the request and the
            // order's ArticulId as the synchronization id.
            var quavonoOrderPayment = new QuavonoOrderPaymentDto()
            {
                FoodPointOrderId =  order.Id,
                OTP = qrOrderQuavonoPayment.OTP,
                SynchronizationOrderId = order.ArticulId,
            };

            ResponseResult<QuavonoPaymentResponse> quavonoOrderPaymentResult = null;

            try
            {
                quavonoOrderPaymentResult = await
                    _synchronizationOrderApiService.PayQuavonoOrder(quavonoOrderPayment);

                // Success needs both a successful response and non-null Data in its value;
                // otherwise the fail result carries QuavonoError plus the provider's error code
                // and details, read from Value.Error.
                return quavonoOrderPaymentResult.Success && quavonoOrderPaymentResult.Value.Data != null
                    ? Result<QuavonoPaymentResponse>.CreateSuccess(quavonoOrderPaymentResult.Value)
                    : Result<QuavonoPaymentResponse>.CreateFail(
                        Constants.QuavonoError, new DetailerErrorResult(quavonoOrderPaymentResult.Value.Error.Code, quavonoOrderPaymentResult.Value.Error.Details));
            }
            catch (HttpRequestException exception) when (exception.InnerException is TimeoutException)
            {
                // Same exception mapping as order creation, in the same order.
                return Result<QuavonoPaymentResponse>.CreateFail(Constants.RequestTimeout, "Сервер не отвечает (таймаут)");
            }
            catch (TaskCanceledException)
            {
                return Result<QuavonoPaymentResponse>.CreateFail(Constants.RequestTimeout, "Сервер долго не отвечает (возможен таймаут)");
            }
            catch (HttpRequestException)
            {
                return Result<QuavonoPaymentResponse>.CreateFail(Constants.NoInternetConnection,
                                                         "нет соединения с интернетом");
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Ошибка при попытки отправки запроса на оплату quavono заказа");
                return Result<QuavonoPaymentResponse>.CreateFail(Constants.SomethingWentWrong, "Что то пошло не так");
            }
        }

        /// <summary>
        /// Asks the provider to send its SMS for the order, identified by ArticulId. First it
        /// checks that the order exists, has a provider record unless running as call center, and
        /// has a customer with a non-blank phone number.
        /// </summary>
        public async Task<Result> SendSms(int orderId)
        {
            // Customer is loaded only for the phone check; the phone number itself is not passed
            // to the provider.
            var order = await _dbContext.Orders.Include(x => x.QuavonoOrder)
                                        .Include(x => x.Customer)
                                        .FirstOrDefaultAsync(x => x.Id == orderId);

            if (order == null)
            {
                // Every failure in this method uses QuavonoError, and the typed fail results are
                // returned through the plain Result return type.
                return Result<QuavonoOrderDto>.CreateFail(
                    Constants.QuavonoError,
                    $"Заказ с id {orderId} не найден");
            }

            // в колл центре нету раматов, направляем всегда
            if (!_applicationStateProvider.IsCallCenter && order.QuavonoOrder == null)
            {
                return Result<QuavonoOrderDto>.CreateFail(
                    Constants.QuavonoError,
                    $"Заказ с id {orderId} не найден RAHMATORDER");
            }

            // A null customer and a blank or whitespace phone both fail before any network call.
            if (order.Customer == null || string.IsNullOrWhiteSpace(order.Customer.PhoneNumber))
            {
                return Result<QuavonoOrderDto>.CreateFail(Constants.QuavonoError,
                                                         "Номер телефон пустой либо не привязан клиент");
            }

            try
            {
                var sendSmsResult = await _synchronizationOrderApiService.SendQuavonoSms(order.ArticulId);

                // A failed response keeps only its error message; its own error code is replaced
                // by QuavonoError.
                return sendSmsResult.Success
                    ? Result.Success
                    : Result.CreateFail(
                        Constants.QuavonoError, sendSmsResult.Error);
            }
            catch (HttpRequestException)
            {
                // Timeouts are not singled out here: a timeout wrapped in HttpRequestException
                // lands in this branch, and a TaskCanceledException goes to the general branch
                // below.
                return Result<QuavonoPaymentResponse>.CreateFail(Constants.QuavonoError,
                                                                "нет соединения с интернетом");
            }
            catch (Exception exception)
            {
                // Logs the whole exception text as the message rather than passing the exception
                // object.
                _logger.LogError(exception.ToString());
                return Result<QuavonoPaymentResponse>.CreateFail(Constants.QuavonoError,
                                                                "Что то пошло не так обратитесь к администратору");
            }
        }

        /// <summary>
        /// Отменить оплату ранмата
        /// </summary>
        public async Task<Result> CancelPayment(int orderId, int workerId)
        {
            // Payments are loaded because a successful cancel rewrites or removes them.
            var order = await _dbContext.Orders
                .Include(t => t.OrderPayments)
                .Include(t => t.QuavonoOrder)
                .FirstOrDefaultAsync(x => x.Id == orderId);

            // Checks run in order: missing order, no provider record, already cancelled, then the
            // worker; the worker query runs only if the order passes all three.
            if (order == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            if (order.QuavonoOrder == null)
            {
                return Result.CreateFail(Constants.UnableExecuteQuavono_OrderDoesntHaveQuavonoPayment);
            }

            // An order already marked Canceled is refused, so a second cancel never reaches the
            // provider.
            if (order.ExternalPaymentStatus == ExternalPaymentStatus.Canceled)
            {
                return Result.CreateFail(Constants.UnableCancelQuavono_QuavonoPaymentAlreadyCanceled);
            }

            // Only Id, Name, IsDeleted and Permissions are projected into a new Worker, and
            // HasPermission works on these projected permissions.
            var worker = await _dbContext.Workers
                .Select(t => new Worker
                             {
                                 Id = t.Id,
                                 Name = t.Name,
                                 IsDeleted = t.IsDeleted,
                                 Permissions = t.Permissions
                             })
                .FirstOrDefaultAsync(t => t.Id == workerId);

            // A missing, deleted or unpermitted worker all give WorkerDoesntHavePermission, so the
            // caller cannot tell them apart.
            if (worker == null || worker.IsDeleted || !worker.HasPermission("Order.CanCancelQuavonoPayment"))
            {
                return Result.CreateFail(Constants.WorkerDoesntHavePermission);
            }

            try
            {
                // Local changes are made only after the provider confirms the cancel; on a failed
                // response the order is left untouched.
                var quavonoCancelResult = await _synchronizationOrderApiService.CancelQuavonoPayment(order.ArticulId);

                if (quavonoCancelResult.Success)
                {
                    // An order whose Closed differs from DateTime.MinValue keeps its first payment
                    // row, with the method switched to the one found by the fixed GuidId. An order
                    // with Closed still at MinValue has all its payment rows removed instead.
                    if (order.Closed != DateTime.MinValue)
                    {
                        var cash = await _dbContext.PaymentMethods
                            .FirstOrDefaultAsync(t => t.GuidId == "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37");
                        // Only the first payment is changed; any further payment rows of such an
                        // order keep their methods.
                        order.OrderPayments.First().PaymentMethodId = cash.Id;

                        _logger.LogInformation(
                            "После отмены Quavono Оплата заказа {OrderId} стала наличные", order.Id);
                    }
                    else
                    {
                        _dbContext.OrderPayments.RemoveRange(order.OrderPayments);
                    }

                    // The status and the payment change are saved together in one SaveChangesAsync
                    // call.
                    order.ExternalPaymentStatus = ExternalPaymentStatus.Canceled;
                    await _dbContext.SaveChangesAsync();

                    _logger.LogInformation(
                        "Сотрудник {WorkerName}/{Id} отменил оплату Quavono с orderId {OrderId} и номером заказа {OrderNumber}",
                        worker.Name, worker.Id, order.Id, order.OrderNumber);

                    return Result.Success;
                }

                // A failed response is copied field by field, with error details added only when
                // ErrorData is present.
                return new Result
                       {
                           Message = quavonoCancelResult.Error,
                           ErrorCode = quavonoCancelResult.ErrorCode,
                           IsSuccess = quavonoCancelResult.Success,
                           ErrorDetail = quavonoCancelResult.ErrorData == null ? null : new DetailerErrorResult()
                                         {
                                             Code = quavonoCancelResult.ErrorData.Code, 
                                             Details = quavonoCancelResult.ErrorData.Details
                                         }
                       };
            }
            catch (HttpRequestException exception) when (exception.InnerException is TimeoutException)
            {
                return Result<QuavonoOrderDto>.CreateFail(Constants.RequestTimeout, "Сервер не отвечает (таймаут)");
            }
            catch (TaskCanceledException)
            {
                return Result<QuavonoOrderDto>.CreateFail(Constants.RequestTimeout, "Сервер долго не отвечает (возможен таймаут)");
            }
            catch (HttpRequestException)
            {
                return Result<QuavonoOrderDto>.CreateFail(Constants.NoInternetConnection,
                                                         "нет соединения с интернетом");
            }
            catch (Exception exception)
            {
                // After logging, control leaves the catch and reaches the final return, which
                // gives SomethingWentWrong without a message.
                _logger.LogError(exception, "Что то пошло не так при попытке отмены quavono оплаты");
            }

            return Result.CreateFail(Constants.SomethingWentWrong);
        }

        /// <summary>
        /// Обновляет статус quavono оплаты заказа
        /// </summary>
        public async Task<Result<QuavonoOrderStatusDto>> UpdateStatus(int orderId)
        {
            // Payments are included with the order, though the update below touches only
            // ExternalPaymentStatus.
            var order = await _dbContext.Orders
                .Include(t => t.OrderPayments)
                .Include(t => t.QuavonoOrder)
                .FirstOrDefaultAsync(x => x.Id == orderId);

            if (order == null)
            {
                return Result<QuavonoOrderStatusDto>.CreateFail(Constants.EntityNotFound);
            }

            // An order without a provider record is refused before the provider is asked, which
            // GetStatus does not check.
            if (order.QuavonoOrder == null)
            {
                return Result<QuavonoOrderStatusDto>.CreateFail(Constants.UnableExecuteQuavono_OrderDoesntHaveQuavonoPayment);
            }

            // The callback runs only on a successful response and changes the tracked order loaded
            // above.
            return await RequestStatus(order, async status =>
            {
                if (status.Paid)
                {
                    order.ExternalPaymentStatus = ExternalPaymentStatus.Paid;
                }

                // Canceled is checked second, so a status with both flags set ends as Canceled.
                // With neither flag set, the stored status stays as it was and is still saved and
                // returned.
                if (status.Canceled)
                {
                    order.ExternalPaymentStatus = ExternalPaymentStatus.Canceled;
                }

                await _dbContext.SaveChangesAsync();

                return Result<QuavonoOrderStatusDto>.CreateSuccess(new QuavonoOrderStatusDto(order.ExternalPaymentStatus));
            });
        }

        /// <summary>
        /// Returns the provider's payment status of the order without changing the order; a failed
        /// request gives a fail result.
        /// </summary>
        public async Task<Result<QuavonoStatus>> GetStatus(int orderId)
        {
            // The order is loaded without its provider record, so no check for one is made; the
            // status is returned unchanged and nothing is saved.
            var order = await _dbContext.Orders.FirstOrDefaultAsync(x => x.Id == orderId);

            if (order == null)
            {
                return Result<QuavonoStatus>.CreateFail(Constants.EntityNotFound);
            }

            return await RequestStatus(order, status => Task.FromResult(Result<QuavonoStatus>.CreateSuccess(status)));
        }

        /// <summary>
        /// Asks the provider for the payment status of the order and gives what then makes of it. A
        /// failed response, a timeout, no connection or an exception gives a fail result.
        /// </summary>
        private async Task<Result<T>> RequestStatus<T>(Order order, Func<QuavonoStatus, Task<Result<T>>> then)
        {
            try
            {
                // The provider is asked by the order's ArticulId.
                var response = await _synchronizationOrderApiService.GetQuavonoStatus(order.ArticulId);

                // A failed response with error code 0 is given SomethingWentWrong instead, so this
                // failure never carries code 0. For example, ErrorCode 0 with message "x" becomes
                // SomethingWentWrong with "x", while ErrorCode 5 stays 5.
                return !response.Success
                    ? new Result<T>
                      {
                          ErrorCode = response.ErrorCode == 0 ? Constants.SomethingWentWrong : response.ErrorCode,
                          Message = response.Error
                      }
                    : await then(response.Value);
            }
            catch (HttpRequestException exception) when (exception.InnerException is TimeoutException)
            {
                // Exceptions thrown inside then, such as from SaveChangesAsync in UpdateStatus,
                // are caught by these same clauses, because the callback is awaited inside the
                // try.
                return Result<T>.CreateFail(Constants.RequestTimeout, "Сервер не отвечает (таймаут)");
            }
            catch (TaskCanceledException)
            {
                return Result<T>.CreateFail(Constants.RequestTimeout, "Сервер долго не отвечает (возможен таймаут)");
            }
            catch (HttpRequestException)
            {
                return Result<T>.CreateFail(Constants.NoInternetConnection,
                                                         "нет соединения с интернетом");
            }
            catch (Exception exception)
            {
                // Logs and falls through to the final return, as in CancelPayment.
                _logger.LogError(exception, "Что то пошло не так при попытке получить статус quavono заказа");
            }

            return Result<T>.CreateFail(Constants.SomethingWentWrong);
        }

        /// <summary>
        /// Creates and pays the provider order in one request, sending the mapped order together
        /// with the one-time code passed as opt; no local record is checked or written.
        /// </summary>
        public async Task<Result<QuavonoCreateAndPayResponse>> CreateAndPay(int orderId,
                                                                             string opt)
        {
            var order = await GetOrder(orderId);

            try
            {
                var createAndPayResult = await _synchronizationOrderApiService.CreateAndPayQuavonoOrder(
                                             new CreateAndPayQuavonoOrderDto()
                                             {
                                                 Order = order,
                                                 OTP = opt,
                                             });

                // The response is copied whatever its outcome, with ErrorDetail set only when
                // ErrorData exists.
                return new Result<QuavonoCreateAndPayResponse>
                       {
                           Message = createAndPayResult.Error,
                           ErrorCode = createAndPayResult.ErrorCode,
                           IsSuccess = createAndPayResult.Success,
                           Value = createAndPayResult.Value,
                           ErrorDetail = createAndPayResult.ErrorData == null ? null : new DetailerErrorResult()
                                         {
                                             Code = createAndPayResult.ErrorData.Code,
                                             Details = createAndPayResult.ErrorData.Details
                                         }
                       };
            }
            catch (HttpRequestException exception) when (exception.InnerException is TimeoutException)
            {
                return Result<QuavonoCreateAndPayResponse>.CreateFail(Constants.RequestTimeout, "Сервер не отвечает (таймаут)");
            }
            catch (TaskCanceledException)
            {
                return Result<QuavonoCreateAndPayResponse>.CreateFail(Constants.RequestTimeout, "Сервер долго не отвечает (возможен таймаут)");
            }
            catch (HttpRequestException)
            {
                return Result<QuavonoCreateAndPayResponse>.CreateFail(Constants.NoInternetConnection,
                                                                "нет соединения с интернетом");
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Ошибка при попытки отправки запроса на создании quavono заказа");
                return Result<QuavonoCreateAndPayResponse>.CreateFail(Constants.SomethingWentWrong, "Что то пошло не так");
            }
        }

        /// <summary>
        /// Loads the order with its items and their combo items, removed items, payments with their
        /// methods, and debt. MapOrders takes a collection, so the order is wrapped in a
        /// one-element array and the first mapped result is returned.
        /// </summary>
        private async Task<OrderDto> GetOrder(int orderId)
        {
            var foundOrder = await _dbContext.Orders
                .Include(x => x.OrderItems)
                .ThenInclude(x => x.OrderComboItems)
                .Include(x => x.RemovedOrderItems)
                .Include(x => x.OrderPayments)
                .ThenInclude(t => t.PaymentMethod)
                .Include(x => x.OrderDebt)
                .Include(x => x.RemovedOrderItems)
                .FirstOrDefaultAsync(x => x.Id == orderId);

            var orderMapped = await _synchronizationBuilderV2.MapOrders(new []{ foundOrder });

            return orderMapped.First();
        }
        
        /// <summary>
        /// Passes the validation request straight to the provider with no database access; the
        /// provider's ErrorData is handed back as received.
        /// </summary>
        public async Task<ResultWithError<object, ValidatedQuavonoOrderErrorResponseDto>> ValidateProducts(
            ValidateQuavonoOrderDto validateQuavonoOrderDto)
        {
            try
            {
                var validationResult = await _synchronizationOrderApiService.ValidateQuavonoOrder(validateQuavonoOrderDto);

                return new ResultWithError<object, ValidatedQuavonoOrderErrorResponseDto>
                    {
                        Message = validationResult.Error,
                        ErrorCode = validationResult.ErrorCode,
                        IsSuccess = validationResult.Success,
                        ErrorData = validationResult.ErrorData
                    };
            }
            catch (HttpRequestException exception) when (exception.InnerException is TimeoutException)
            {
                // Each exception branch gives null error data, so callers get ErrorData only from
                // an actual provider response.
                return ResultWithError<object, ValidatedQuavonoOrderErrorResponseDto>.CreateFail(
                    Constants.RequestTimeout, "Сервер не отвечает (таймаут)", null);
            }
            catch (TaskCanceledException)
            {
                return ResultWithError<object, ValidatedQuavonoOrderErrorResponseDto>.CreateFail(
                    Constants.RequestTimeout,
                    "Сервер долго не отвечает (возможен таймаут)", null);
            }
            catch (HttpRequestException)
            {
                return ResultWithError<object, ValidatedQuavonoOrderErrorResponseDto>.CreateFail(
                    Constants.NoInternetConnection,
                    "нет соединения с интернетом", null);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Ошибка при попытки отправки запроса на создании quavono заказа");

                return ResultWithError<object, ValidatedQuavonoOrderErrorResponseDto>.CreateFail(
                    Constants.SomethingWentWrong, "Что то пошло не так",
                    null);
            }
        }
    }
}
