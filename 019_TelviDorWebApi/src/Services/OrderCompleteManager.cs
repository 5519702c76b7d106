/*
 * Completes or cancels an order while holding one lock shared by every instance in the process,
 * with a database transaction around the order service call and the stock changes. A failed inner
 * result rolls the transaction back. A successful one commits, then sends TV and desktop
 * notifications. Completion may send a fiscal sale, and cancellation may refund it. Cancellation
 * also cancels any delivery aggregator order, pushes a "Canceled" status for online orders,
 * restores ingredients and prints a negated kitchen ticket. Both paths start the fire-and-forget
 * synchronization sender after the work: completion does so on every exit once the lock is held,
 * and cancellation only on success.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Printing.Models;
using Telvidor.Printing.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Services.DeliveryAggregator;
using TelviDor.WebApi.Services.Noor;
using TelviDor.WebApi.Services.VCR;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
	public class OrderCompleteManager : IOrderCompleteManager
	{
		private readonly ISynchronizationApiClient _synchronizationApiClient;
		private readonly IKitchenPrintService _kitchenPrintService;
        private readonly IDeliveryAggregatorFactory _deliveryAggregatorFactory;
        private readonly INoorDeliveryAggregator _deliveryAggregator;
        private readonly ITableStateProvider _tableStateProvider;
		private readonly IOrderCompleteService _orderCompleteService;
		private readonly IOrderCancelService _orderCancelService;
		private readonly IFireAndForgetSynchronizationSender _fireAndForgetSynchronizationSender;
		private readonly IHttpContextAccessor _httpContextAccessor;
		private readonly INotificationManager _notificationManager;
		private readonly IStockService _stockService;
		private readonly IVCRManager _vCRManager;
		private readonly ILogger<OrderCompleteManager> _logger;
		private readonly TelviDorDbContext _dbContext;
		/// <summary>
		/// Static, with a count of 1, so only one CompleteOrder or CancelOrder call runs at a time
		/// across all instances in the process.
		/// </summary>
		private static SemaphoreSlim _slim = new SemaphoreSlim(1);

		public OrderCompleteManager(
			ISynchronizationApiClient synchronizationApiClient,
			IKitchenPrintService kitchenPrintService,
			IDeliveryAggregatorFactory deliveryAggregatorFactory,
			INoorDeliveryAggregator deliveryAggregator,
			ITableStateProvider tableStateProvider,
			IOrderCompleteService orderCompleteService,
			IOrderCancelService orderCancelService,
			IFireAndForgetSynchronizationSender fireAndForgetSynchronizationSender,
			IHttpContextAccessor httpContextAccessor,
			INotificationManager notificationManager,
			IStockService stockService,
			IVCRManager vCRManager,
			ILogger<OrderCompleteManager> logger,
			TelviDorDbContext dbContext)
		{
			_synchronizationApiClient = synchronizationApiClient;
			_kitchenPrintService = kitchenPrintService;
            _deliveryAggregatorFactory = deliveryAggregatorFactory;
            _deliveryAggregator = deliveryAggregator;
            _tableStateProvider = tableStateProvider;
			_orderCompleteService = orderCompleteService;
			_orderCancelService = orderCancelService;
			_fireAndForgetSynchronizationSender = fireAndForgetSynchronizationSender;
			_httpContextAccessor = httpContextAccessor;
			_notificationManager = notificationManager;
			_stockService = stockService;
			_vCRManager = vCRManager;
			_logger = logger;
			_dbContext = dbContext;
		}

		public async Task<Result<OrderDtoResponse>> CompleteOrder(int orderId, int workerId)
		{
			// This waits at most 30 seconds. If the wait times out, a failure is returned and the
			// work does not run.
			var acquired = await _slim.WaitAsync(TimeSpan.FromSeconds(30));
			if (!acquired)
				return Result<OrderDtoResponse>.CreateFail(Constants.SomethingWentWrong);
			// The order service changes and the stock outcome share this transaction, so a
			// rollback undoes both.
			using var transaction = await _dbContext.Database.BeginTransactionAsync();
			try
			{
				var data = await CompleteOrderInner(orderId, workerId);
				if (!data.IsSuccess)
				{
					// Failures such as a busy table or a failed fiscal sale discard the completion
					// changes made by the order service.
					await transaction.RollbackAsync();
					return data;
				}
				// Stock is written off only after the inner step succeeds, and before the commit,
				// so it commits together with the completion.
				await _stockService.MakeOutcomeByOrderId(orderId);
				await transaction.CommitAsync();
				// Notifications go out after the commit, so listeners see the committed order.
				await NotifyOrderCompleted(orderId, false);
				return data;
			}
			catch (Exception ex)
			{
				// The exception is logged and control falls through to the generic failure below.
				// The transaction is disposed without a commit, which rolls it back.
				_logger.LogError(ex, "Error while complete order");
			}
			finally
			{
				// Runs on every exit after the lock is taken, including the early return for a
				// failed result.
				if (acquired)
					_slim.Release();
				// Runs on success, on failure and after an exception alike.
				_fireAndForgetSynchronizationSender.Execute();
			}
			return Result<OrderDtoResponse>.CreateFail(Constants.SomethingWentWrong);
		}

		private async Task<Result<OrderDtoResponse>> CompleteOrderInner(int orderId, int workerId)
		{
			var orderCompleteResult = await _orderCompleteService.CompleteOrder(orderId, workerId);
			if (!orderCompleteResult.IsSuccess)
			{
				return Result<OrderDtoResponse>.CreateFail(orderCompleteResult.ErrorCode, orderCompleteResult.Message);
			}
			// A busy table fails the completion after the order service has already run, and the
			// caller's rollback undoes that work.
			if (orderCompleteResult.Value.TableId.HasValue)
			{
				var state = _tableStateProvider.GetState(orderCompleteResult.Value.TableId.Value);
				if (state)
				{
					return Result<OrderDtoResponse>.CreateFail(Constants.TableBussy);
				}
			}
			Result<OrderDtoResponse> result = new Result<OrderDtoResponse>();
			var orderDto = orderCompleteResult.Value.Map();
			bool resultOfVcrRequest = true;
			// The fiscal sale is sent only when the order requires tax and was not already sent,
			// so completing it again does not send a second sale.
			if (orderCompleteResult.Value.SendTax && !orderCompleteResult.Value.SendedToTax)
			{
				var vcrResponse = await HandleVCRRequest(orderId);
				if (vcrResponse.Success)
				{
					orderDto.IsFiskal = true;
					orderDto.FiskalData = vcrResponse.ToFiskaDto();
				}
				// The error code and message are copied whether or not the sale succeeded.
				result.ErrorCode = vcrResponse.ErrorCode;
				result.Message = vcrResponse.Error;

				resultOfVcrRequest = vcrResponse.Success;
			}
			// Without a fiscal request this stays true. Value is set even on failure, so callers
			// still receive the mapped order.
			result.IsSuccess = resultOfVcrRequest;
			result.Value = orderDto;
			return result;
		}

		private async Task<VCRResponse> HandleVCRRequest(int orderId)
		{
			// The fiscal device is resolved from the current HTTP request. If none matches, a
			// response carrying only an error code is returned and no sale is attempted.
			var result = await _dbContext.GetVCRDeviceByIPAndToken(_httpContextAccessor.HttpContext);
			if (!result.IsSuccess)
			{
				return new VCRResponse()
				{ErrorCode = Constants.VCRTokenOrIpAddressDoesntExist };
			}
			return await _vCRManager.SaleFromDesktop(orderId, result.Value);
		}

		public async Task<Result<OrderDtoResponse>> CancelOrder(CancelOrderDto cancelOrderDto)
		{
			var acquired = await _slim.WaitAsync(TimeSpan.FromSeconds(30));
			if (!acquired)
				return Result<OrderDtoResponse>.CreateFail(Constants.SomethingWentWrong);
			using var transaction = await _dbContext.Database.BeginTransactionAsync();
			try
			{
				var data = await CancelInner(cancelOrderDto);
				if (!data.IsSuccess)
				{
					await transaction.RollbackAsync();
					return data;
				}
				// A reason is looked up only for a positive ReasonId. Otherwise it stays null, and
				// the null-aware check below skips the stock write-off.
				var cancelReason = cancelOrderDto.ReasonId > 0 ? await _dbContext.CancelReasons.FirstOrDefaultAsync(t => t.Id == cancelOrderDto.ReasonId) : null;
				if (cancelReason?.ShouldWriteOffStock == true)
				{
					await _stockService.MakeOutcomeByOrderId(data.Value.OrderId);
				}
				await transaction.CommitAsync();
				await NotifyOrderCompleted(cancelOrderDto.OrderId, true);
				// Unlike CompleteOrder, synchronization starts here only on the success path.
				_fireAndForgetSynchronizationSender.Execute();
				return data;
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Eror while cancel order");
			}
			finally
			{
				if (acquired)
					_slim.Release();
			}
			return Result<OrderDtoResponse>.CreateFail(Constants.SomethingWentWrong);
		}

		private async Task<Result<OrderDtoResponse>> CancelInner(CancelOrderDto cancelOrderDto)
		{
			var orderCompleteResult = await _orderCancelService.Cancel(cancelOrderDto);
			if (!orderCompleteResult.IsSuccess)
			{
				return Result<OrderDtoResponse>.CreateFail(orderCompleteResult.ErrorCode, orderCompleteResult.Message);
			}
			// This is the same busy-table guard as in completion, applied to the cancelled order's
			// table.
			if (orderCompleteResult.Value.TableModelId.HasValue)
			{
				var state = _tableStateProvider.GetState(orderCompleteResult.Value.TableModelId.Value);
				if (state)
				{
					return Result<OrderDtoResponse>.CreateFail(Constants.TableBussy);
				}
			}

			// Попробуем отменить у агрегатора
            var delivery = await _dbContext.DeliveryDetails.FirstOrDefaultAsync(t => t.OrderId == orderCompleteResult.Value.OrderId);
            if (delivery != null)
            {
                _logger.LogInformation("Попытка отмены delivery для заказа {OrderId}", delivery.OrderId);

				// The provider is chosen by the aggregator type stored on the delivery row.
				var provider = _deliveryAggregatorFactory.GetProvider(delivery.AggregatorType);

                await provider.CancelAsync(orderCompleteResult.Value.OrderId);
            }

			// The status push happens only for orders that have an online order id and were not
			// cancelled from the external side.
			if(orderCompleteResult.Value.OnlineOrderId != null
				&& cancelOrderDto.CancelingFromExternal == false)
			{
				// The catch clauses are ordered from most to least specific. An
				// HttpRequestException whose inner exception is a TimeoutException is caught
				// first, then cancellations, then other HttpRequestExceptions, then everything
				// else.
				try
				{
					var result = await _synchronizationApiClient
						.StatupUpdated(orderCompleteResult.Value.OnlineOrderId.Value, new OrderStatusTransitionDto
						{
							Status = "Canceled"
						});
					if (result is null || !result.Success)
					{
						// A null or unsuccessful reply fails the cancel, so the caller rolls back
						// the local cancellation.
						return Result<OrderDtoResponse>.CreateFail(Constants.SomethingWentWrong);
					}
				}
				// ошибка таймаута
				catch (HttpRequestException e) when (e.InnerException is TimeoutException)
				{
					return Result<OrderDtoResponse>.CreateFail(Constants.RequestTimeout, "Сервер не отвечает (таймаут)");
				}

				// просто отменен запрос (обычно тоже таймаут, но на другом уровне)
				catch (TaskCanceledException)
				{
					return Result<OrderDtoResponse>.CreateFail(Constants.RequestTimeout, "Сервер долго не отвечает (возможен таймаут)");
				}

				// нет интернета / немож подключиться
				catch (HttpRequestException)
				{
					return Result<OrderDtoResponse>.CreateFail(Constants.NoInternetConnection, "нет соединения с интернетом");
				}

				// всё остальное
				catch (Exception e)
				{
                    _logger.LogError(e, "Ошибка при попытки отменить изменить статус заказ на отмененный через web.evnovik");
                    return Result<OrderDtoResponse>.CreateFail(Constants.SomethingWentWrong, "Что то пошло не так");
				}
            }
			// When the order was never sent to tax, this newly constructed result is used
			// unchanged, so its default IsSuccess sets IsFiskalCanceled.
			Result<OrderVCRRefund> vcrResult = new Result< OrderVCRRefund >();
			if (orderCompleteResult.Value.SendedToTax)
			{
				vcrResult = await _vCRManager.Refund(cancelOrderDto.OrderId);
			}

			var orderDto = orderCompleteResult.Value.Map();
			// Fiscal data is replaced with the refund receipt only when the refund succeeded.
			orderDto.IsFiskalCanceled = vcrResult.IsSuccess;
			if (vcrResult.IsSuccess)
			{
				orderDto.IsFiskal = vcrResult.IsSuccess;
				orderDto.FiskalData = new FiskalDto()
				{
					FiscalSign = vcrResult.Value.FiscalSign,
					QrCodeURL = vcrResult.Value.QrCodeURL,
					RecipeNumber = vcrResult.Value.RecipeNumber,
					TerminalId = vcrResult.Value.TerminalId
				};
			}
			// Ingredients are restored on every successful cancel. The caller additionally writes
			// off stock when the cancel reason requires it.
			await _stockService.RestoreIngredients(cancelOrderDto.OrderId);

			var kitchenPrintModel = await GenerateKitchenModelForCancelOrder(orderCompleteResult.Value, cancelOrderDto.WorkerId);
			_kitchenPrintService.Print(kitchenPrintModel);

			_logger.LogInformation("Order canceled={OrderId} worker={WorkerId}", cancelOrderDto.OrderId, cancelOrderDto.WorkerId);
			return Result<OrderDtoResponse>.CreateSuccess(orderDto);
		}

		private async Task NotifyOrderCompleted(int orderId, bool isCanceled)
		{
			// Only the fields needed for notifications are projected, including the product ids of
			// the order items.
			var order = await _dbContext.Orders
				.Select(t => new 
				{ 
					TableModelId = t.TableModelId,
					OrderType = t.OrderType,
					Id = t.Id,
					UnionedTablesIdList = t.UnionedTablesIdList,
					ProductsIdList = t.OrderItems.Select(oi => oi.ProductId)
				})
				.FirstOrDefaultAsync(t => t.Id == orderId);

			// The TV notification is sent before the desktop one.
			await _notificationManager.NotifyTvOrderCompleted(orderId);
			
			IEnumerable<int> unitedTables = Enumerable.Empty<int>();

			// UnionedTablesIdList holds a JSON array of table ids, for example "[3,5]" becomes 3
			// and 5. An empty or whitespace value yields no united tables.
			if(!string.IsNullOrWhiteSpace(order.UnionedTablesIdList))
				unitedTables = System.Text.Json.JsonSerializer.Deserialize<IEnumerable<int>>(order.UnionedTablesIdList);

			await _notificationManager.NotifyDesktopOrderCompleted(orderId, order.TableModelId, isCanceled, unitedTables, order.ProductsIdList);
		}

		/// <summary>
		/// Builds a kitchen ticket that reverses the cancelled order's lines.
		/// </summary>
		private async Task<KitchenPrintModel> GenerateKitchenModelForCancelOrder(OrderCancelResponse order, int? workerId)
		{
			// Each item's values are negated in place on the response's items. For example, count
			// 2, price 150 and total 300 become -2, -150 and -300.
			foreach(var orderItem in order.OrderItems)
			{
				orderItem.Count = orderItem.Count * -1;
				orderItem.Price = orderItem.Price * -1;
				orderItem.Total = orderItem.Total * -1;
			}

			var workerCreated = await _dbContext.Workers.FindAsync(order.WorkerCreatedId);
			// Both worker names are read with null-conditional access, so a worker that is not
			// found just leaves its name empty on the ticket.
			var workerOperated = await _dbContext.Workers.FindAsync(workerId);
			TableModel table = null;
			// A table is loaded, together with its hall, only for InSite orders. For other types
			// the table, hall and table id stay null.
			if (order.OrderType == OrderType.InSite)
				table = await _dbContext.Tables.Include(t => t.Hall).FirstOrDefaultAsync(t => t.Id == order.TableModelId);

			var orderData = new OrderKitchenData(DateTime.Now, "", order.OrderNumber, workerCreated?.Name, workerOperated?.Name, table?.Title, table?.Hall?.Title, table?.Id, order.OrderType, order.OrderItems);

			// The final print model is produced from this data by the context's
			// GenerateKitchenModel extension.
			var kitchenPrintModel = await _dbContext.GenerateKitchenModel(orderData);
			return kitchenPrintModel;
		}
	}
}
