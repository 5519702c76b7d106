using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Services.CallCenter;
using TelviDor.WebApi.Services.SynchronizationServer;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Telvidor.Application.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly RemovedOrderItemKDSReferenceStore _refStore;
        private readonly ISmsService _smsService;
        private readonly IResetService _resetService;
        private readonly ISynchronizationApiClient _synchronizationApiClient;
        private readonly ISynchronizationSender _synchronizationSender;
        private readonly IOrderGetService _orderGetService;
        private readonly IOrderServiceService _orderServiceService;
        private readonly ICallCenterOrderHandler _callCenterOrderHandler;
        private readonly IShiftService _shiftService;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<OrderController> _logger;
        private readonly TelviDor.WebApi.Services.IApplicationStateProvider _applicationStateProvider;
        public OrderController(TelviDorDbContext dbContext, RemovedOrderItemKDSReferenceStore removedOrderItemKDSReferenceStore, ISmsService smsService, IResetService resetService,
            ISynchronizationApiClient synchronizationApiClient, ISynchronizationSender synchronizationSender, IOrderGetService orderGetService, IOrderServiceService orderServiceService, ICallCenterOrderHandler callCenterOrderHandler, IShiftService shiftService,
            IHubContext<CommonHub> context, ILogger<OrderController> logger, TelviDor.WebApi.Services.IApplicationStateProvider applicationStateProvider)
        {
            _dbContext = dbContext;
            _refStore = removedOrderItemKDSReferenceStore;
            _smsService = smsService;
            _resetService = resetService;
            // Services come in through ASP.NET Core dependency injection; the DbContext is per
            // request, so every action shares one change tracker with MakeOrderReady.
            _synchronizationApiClient = synchronizationApiClient;
            _synchronizationSender = synchronizationSender;
            _orderGetService = orderGetService;
            _orderServiceService = orderServiceService;
            _callCenterOrderHandler = callCenterOrderHandler;
            _shiftService = shiftService;
            _hubContext = context;
            _logger = logger;
            _applicationStateProvider = applicationStateProvider;
        }
        [HttpGet("with-removed-item/{id}")]
        public async Task<OrderWithRemovedOrderItemDto> GetOrderById(int id)
        {
            OrderWithRemovedOrderItemDto result = await _orderGetService.GetOrderById(id);
            return result;
        }


        [HttpGet("table/awaiting")]
        public async Task<IEnumerable<AwatingTableDto>> GetAwaitingTableOrders()
        {
            var result = await _orderGetService.GetAwaitingTables();
            return result;
        }


        [HttpPost("{id}/print")]
        public async Task<IActionResult> GetPrintOrderDto(int id)
        {
            var result = await _orderGetService.GetPrintOrderDto(id);
            // Both branches return 200 with the same body, so a non-zero ErrorCode reaches the
            // client only inside the payload, never as an HTTP error status.
            if (result.ErrorCode != 0)
            {
                return Ok(result);
            }
            return Ok(result);
        }
        /// <summary>
        /// Returns 400 with the failed result body when the service reports failure, otherwise 200.
        /// </summary>
        [HttpGet("{id}/quavono")]
        public async Task<IActionResult> GetQuavonoData(int id)
        {
            var result = await _orderGetService.GetQuavonoData(id);
            if (!result.IsSuccess)
                return BadRequest(result);
            return Ok(result);
        }

        [HttpPut("{orderId}/change-waiter")]
        public async Task<IActionResult> ChangeWaiter(int orderId, ChangeOrderWaiterDto changeOrderWaiterDto)
        {
            // Customer is loaded because its phone number feeds the waiter percent recalculation
            // below.
            var order = await _dbContext.Orders.Include(f => f.Customer).FirstOrDefaultAsync(t => t.Id == orderId);
            if (order == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            // Only dine-in orders have a waiter to reassign; any other type is refused with the
            // same not-found code as a missing order.
            if (order.OrderType != OrderType.DineIn)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }
            order.WaiterId = changeOrderWaiterDto.WorkerId;
            // DateTime.MinValue marks an order that is not yet closed. Only a closed order already
            // has a stored waiter percent, so only then is it recalculated for the new waiter.
            if (order.Closed != DateTime.MinValue)
            {
                var result = await _dbContext.GetWorkersPercent(order.WaiterId, order.WorkerCreateId, order.WorkerCloseId, order.OrderType, order.Customer?.PhoneNumber);
                // Item3 of the returned tuple is the waiter's share; the other items are not used
                // here.
                order.WaiterPercent = result.Item3;
            }
            await _dbContext.SaveChangesAsync();
            // Displays reload the table only after the save succeeds, so they never read the old
            // waiter. TableModelId.Value throws if a dine-in order has no table.
            if (changeOrderWaiterDto.NotifyOthers)
            {
                await _hubContext.Clients.All.SendAsync("ReloadTable", new ReloadTablMessageDto { TableId = order.TableModelId.Value });
            }
            return Ok(Result.Success);
        }
        [HttpGet("{id}")]
        public async Task<ActionResult<Order>> GetOrder(int id)
        {
            // An unknown id gives 404.
            Order order = await _dbContext.Orders.Include(t => t.OrderItems).ThenInclude(t => t.Product).FirstOrDefaultAsync(f => f.Id == id);
            if (order == null)
            {
                return NotFound();
            }

            // Clearing the back-reference breaks the Order -> OrderItem -> Order cycle, so the
            // serializer does not recurse while writing the entity.
            foreach (var item in order.OrderItems)
            {
                item.Order = null;
            }

            return order;
        }

#if false // other version (TableModel.ParentId, DbSet TableModels); OrderController.TableChildOrders.cs GetActiveTablesForWorkerAll serves the route
        [HttpGet("table/{tableId}/child")]
        public async Task<IEnumerable<TableModelDTO>> GetTableChildOrder(int tableId)
        {
            var childs = await _dbContext.TableModels.Where(f => f.ParentId == tableId).ToListAsync();
            return childs;
        }
#endif
#if false // other version (Order.UIColor/DebtStatus, TakeAwayOrderDTO/DeliverOrderDTO fields); OrderController.TakeAwayAndDeliverLists.cs GetTakeAwayOrders/GetDeliverOrders serve these routes
        [HttpGet("active-take-away-orders")]
        public async Task<List<TakeAwayOrderDTO>> GetActiveTakeAwayOrders()
        {
            // "Today" uses the server's local clock and starts at local midnight, so open orders
            // from the previous day drop out of this list.
            var today = DateTime.Now.Date;
            // The newest 200 uncanceled take-away orders of today are returned. Treating the order
            // as paid when its debt is closed or the order itself is closed covers both ways of
            // settling it.
            var takeAwayOrder = await _dbContext.Orders.Where(t => t.Created >= today && t.OrderType == OrderType.TakeAway && t.IsCanceled == false)
                .OrderByDescending(t => t.Created)
                .Take(200)
                .Select(t => new TakeAwayOrderDTO
                {
                    Id = t.Id,
                    Total = t.Total,
                    Created = t.Created,
                    UIColor = t.UIColor,
                    OrderNumber = t.OrderNumber,
                    OrderStatus = t.OrderStatus,
                    OrderType = t.OrderType,
                    ExternalPaymentStatus = t.ExternalPaymentStatus,
                    IsWaiterPayed = t.DebtStatus == DebtStatus.Closed || t.Closed != DateTime.MinValue
                }).ToListAsync();
            return takeAwayOrder;
        }

        [HttpGet("active-deliver-orders")]
        public async Task<List<DeliverOrderDTO>> GetActiveDeliverOrders()
        {
            var today = DateTime.Now.Date;
            // Take(200) comes after the projection, but EF still turns it into a row limit in SQL,
            // so the newest 200 are returned.
            var orders = await (_dbContext.Orders.Where(t => t.Created >= today && t.OrderType == OrderType.Delivery && t.IsCanceled == false))
                .OrderByDescending(t => t.Created)
                .Select(t => new DeliverOrderDTO
                {
                    Id = t.Id,
                    Total = t.Total,
                    Created = t.Created,
                    UIColor = t.UIColor,
                    OrderNumber = t.OrderNumber,
                    OrderStatus = t.OrderStatus,
                    OrderType = t.OrderType,
                    ExternalPaymentStatus = t.ExternalPaymentStatus,
                    IsWaiterPayed = !t.CourierId.HasValue && (t.DebtStatus == DebtStatus.Closed || t.Closed != DateTime.MinValue),
                    IsCourierAssigned = t.OrderStatus != OrderStatus.None || t.CourierId.HasValue,
                    DeliverAddress = t.CustomerAddress.Address,
                    IsCourierPayed = t.CourierId.HasValue && (t.DebtStatus == DebtStatus.Closed || t.Closed != DateTime.MinValue)
                }).Take(200).ToListAsync();

            return orders;
        }
#endif

        [HttpGet("non-courier-external-takeaway")]
        public async Task<List<ExternalOrderDto>> GetDeliverOrdersWithoutCourierAndExternalTakeAway()
        {
            // Uses a rolling 48 hours from now rather than calendar days, so the window shifts
            // with every call.
            DateTime _2DaysAgo = DateTime.Now.AddDays(-2);
            var query = _dbContext.Orders.Where(x => x.Created >= _2DaysAgo).Where(x => !x.IsCanceled)
                    .Where(x => x.CustomerId != null);

            // Only orders with a customer and not yet bound to a worker shift. External delivery
            // and take-away orders pass on their type alone. Courier orders must still lack a
            // courier and be either Yandex/Glovo or have a customer address.
            query = query.Where(x => x.WorkerShiftId == null)
                            .Where(order =>
                                    (order.OrderType == OrderType.Delivery && order.ExternalOrder != ExternalOrderType.None) ||
                                    (order.OrderType == OrderType.TakeAway && order.ExternalOrder != ExternalOrderType.None) ||
                                    (order.OrderType == OrderType.Courier &&
                                    order.CourierId == null &&
                                    (order.ExternalOrder == ExternalOrderType.Yandex ||
                                    order.ExternalOrder == ExternalOrderType.Glovo ||
                                    order.CustomerAddressId != null))
                            );
            // Sorted oldest first and capped at 200, so the longest-waiting orders come first and
            // newer ones past the cap drop off.
            var orders = await query.Select(f => new ExternalOrderDto
            {
                CustomerAddress = f.CustomerAddressId != null ? f.CustomerAddress.Address : null,
                CustomerPhoneNumber = f.Customer.PhoneNumber,
                ExternalOrderType = f.ExternalOrder,
                Id = f.Id,
                Total = f.Total,
                CreatedAt = f.Created,
                DeliveryPrice = f.DeliverPrice,
                OrderNumber = f.OrderNumber,
                OrderType = f.OrderType,
                Status = f.OrderStatus,
                PaymentStatus = f.ExternalPaymentStatus,
                ExternalName = f.ExternalName,
                ExternalOrderId = f.ExternalOrderId,
                YandexDetail = f.YandexDetail != null ? new ExternalYandexDetailDto
                {
                    ClientArrivementDate = f.YandexDetail.ClientArrivementDate,
                    CourierArrivementDate = f.YandexDetail.CourierArrivementDate,
                    DeliveryDate = f.YandexDetail.DeliveryDate,
                    Discriminator = f.YandexDetail.Discriminator,
                    EatsId = f.YandexDetail.EatsId,
                    PickupCode = f.YandexDetail.PickupCode
                } : null
            }).OrderBy(x => x.CreatedAt).Take(200).ToListAsync();
            return orders;
        }
#if false // ICallCenterOrderHandler.GetAllOrderedCreatedInCallCenter is not written in either ICallCenterOrderHandler; OrderController.CallCenterOrders.cs GetCallCenterOrders serves the route
        /// <summary>
        /// Заказы с коул-центра за сегодняшний день
        /// </summary>
        /// <param name="currentPage">Текущая страница </param>
        /// <param name="pageSize">Размер одной страници</param>
        [HttpGet("order-courier-list")]
        public async Task<PaginationObject<CallCenterOrderDto>> GetOrdersCreatedInCallCenter(int currentPage, int pageSize)
        {
            var result = await _callCenterOrderHandler.GetAllOrderedCreatedInCallCenter(currentPage, pageSize);
            return result;
        }
#endif

#if false // other version (Order.DebtStatus, HallOrderDTO fields); OrderController.HallOrders.cs GetHallOrdersAsync serves the route
        [HttpGet("active-hall-orders")]
        public async Task<IEnumerable<HallOrderDTO>> GetHallOrders()
        {
            var today = DateTime.Now.Date;
            var deliverOrders = await (_dbContext.Orders.Where(t => t.Created >= today && t.OrderType == OrderType.DineIn && t.ExternalOrder == ExternalOrderType.None
                && t.IsCanceled == false && t.Closed == DateTime.MinValue && (t.DebtStatus != DebtStatus.Closed && t.DebtStatus != DebtStatus.WaiterPaid)))
                .OrderByDescending(t => t.Created)
                .Select(t => new HallOrderDTO
                {
                    Id = t.Id,
                    Created = t.Created,
                    OrderNumber = t.OrderNumber,
                    OrderStatus = t.OrderStatus,
                    OrderType = t.OrderType,
                    Table = t.TableModel.Label,
                    Total = t.Total,
                    UIColor = t.UIColor,
                    IsWaiterPayed = t.DebtStatus == DebtStatus.Closed || t.Closed != DateTime.MinValue
                })
                .Take(200).ToListAsync();

            return deliverOrders;
        }
#endif

        [HttpGet("order-item-by-product-group")]
        public async Task<IEnumerable<OrderedProductDto>> GetOrderedProductsByProductGroup([FromQuery]IEnumerable<int> productId
            , bool readyState = false, int lastNMinutes = 360)
        {
            return await _orderGetService.GetUIKitchenPositions(productId, readyState, lastNMinutes);
        }

        [HttpGet("{orderId}/kitchen-items")]
        public async Task<IEnumerable<OrderedProductDto>> GetKitchenPositionsByOrderId(int orderId)
        {
            return await _orderGetService.GetGetUIKitchenPositionsByOrderId(orderId);
        }

        [HttpGet("awating-external")]
        public async Task<IEnumerable<ExternalOrderDto>> GetAwaitingExternalOrders()
        {
            // There is no date window here. Every uncanceled Glovo/Yandex order still in status
            // None is returned, oldest first, with no cap. AsNoTracking is used because the result
            // is read-only.
            var externalOrders = await _dbContext.Orders.AsNoTracking()
                .Where(x => (x.ExternalOrder == ExternalOrderType.Glovo || x.ExternalOrder == ExternalOrderType.Yandex))
                .Where(x => x.OrderStatus == OrderStatus.None)
                .Where(x => !x.IsCanceled)
                .OrderBy(t => t.Created)
                .Select(f => new ExternalOrderDto
                {
                    CustomerAddress = f.CustomerAddressId != null ? f.CustomerAddress.Address : null,
                    CustomerPhoneNumber = f.Customer.PhoneNumber,
                    ExternalOrderType = f.ExternalOrder,
                    Id = f.Id,
                    Total = f.Total,
                    CreatedAt = f.Created,
                    DeliveryPrice = f.DeliverPrice,
                    PaymentStatus = f.ExternalPaymentStatus,
                    OrderNumber = f.OrderNumber,
                    OrderType = f.OrderType,
                    Status = f.OrderStatus,
                    YandexDetail = f.ExternalOrder == ExternalOrderType.Yandex ? new ExternalYandexDetailDto
                    {
                        ClientArrivementDate = f.YandexDetail.ClientArrivementDate,
                        CourierArrivementDate = f.YandexDetail.CourierArrivementDate,
                        DeliveryDate = f.YandexDetail.DeliveryDate,
                        Discriminator = f.YandexDetail.Discriminator,
                        PickupCode = f.YandexDetail.PickupCode,
                        EatsId = f.YandexDetail.EatsId
                    } : null
                })
                .ToListAsync();
            return externalOrders;
        }

#if false // other version (IShiftService.GetUsingOrderMealModles, GetNotReadyOrder.ProductIds/StorageId, ProductFilter); no client calls it
        [HttpGet("not-ready/list")]
        public async Task<IEnumerable<OrderedProductDto>> GetOrderedProductsListV2([FromQuery]GetNotReadyOrder getNotReadyOrder)
        {
            // Ids are made nullable to match the MealPluginIds filter type.
            var mealPluginIds = (await _shiftService.GetUsingOrderMealModles())
                .Select(t => (int?)t.Id);
            // The same filtered id list is passed both as category ids and as product ids, so the
            // service matches it against either.
            var productIds = getNotReadyOrder.ProductIds.Where(t => !getNotReadyOrder.IgonreProductIds.Contains(t));
            var resul = await _orderGetService.GetOrderedProductNotReadyForModalDataV3(new ProductFilter
            {
                CategoryIds = productIds,
                ProductIds = productIds,
                StorageIds = getNotReadyOrder.StorageId == 0 ? null : new int[] { getNotReadyOrder.StorageId },
                MealPluginIds = mealPluginIds,
                LimitLastMinutes = getNotReadyOrder.LastNMinutes,
                NeedToPrintAndNoCount = !getNotReadyOrder.OnlyNotPrinted
            });
            return resul;
        }
#endif
        /// <summary>
        /// This action and the route-based one below share MakeOrderReady; they differ only in
        /// where the order id comes from.
        /// </summary>
        [HttpPut("ready-status-take-away")]
        public async Task<IActionResult> ChangeOrderReadyStatus([FromBody] OrderReadyStatusRequest request)
        {
            var result = await MakeOrderReady(request.OrderId);
            if (!result.IsSuccess)
                return BadRequest(result);
            return Ok(result);
        }

        [HttpPut("{orderId}/ready")]
        public async Task<IActionResult> ChangeOrderReadyStatus(int orderId)
        {
            var result = await MakeOrderReady(orderId);
            if (!result.IsSuccess)
                return BadRequest(result);
            return Ok(result);
        }


        /// <summary>
        /// The order of steps: the external platform must accept "Ready" first, and only then is
        /// the local order changed. A failed or thrown platform call leaves the order unchanged and
        /// returns Fail.
        /// </summary>
        private async Task<Result> MakeOrderReady(int orderId)
        {
            var order = await _dbContext.Orders.FirstOrDefaultAsync(x => x.Id == orderId);
            if (order == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            // A canceled order is never made ready; the log records its current status.
            if (order.IsCanceled)
            {
                _logger.LogInformation("Order with id {OrderId} try make ready but it current status is {Status}", orderId, order.OrderStatus.ToString());
                return Result.CreateFail(Constants.OrderCanceled);
            }
            if (order.ExternalOrder == ExternalOrderType.Yandex || order.ExternalOrder == ExternalOrderType.Glovo)
            {
                // A Glovo/Yandex order without an OnlineOrderId skips the platform call and is
                // marked ready locally only.
                if (order.OnlineOrderId.HasValue)
                {
                    try
                    {
                        var responseResult = await _synchronizationApiClient.StatupUpdated(order.OnlineOrderId.Value, new OrderStatusTransitionDto
                        { Status = "Ready" });
                        if (responseResult == null || !responseResult.Success)
                        {
                            return Result.Fail;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Что то пошло не так при попытке изменить статус заказа на готово");
                        return Result.Fail;
                    }
                }
            }
            order.IsOrderReady = true;
            // The status is raised to AllReady only when it sits at or below it, so a later status
            // in the enum order is never moved back.
            if (order.OrderStatus <= OrderStatus.AllReady)
                order.OrderStatus = OrderStatus.AllReady;
            await _dbContext.SaveChangesAsync();
            // Displays are told only after the save, so a failed save sends no notice.
            await SendOrderStatusChangedRequestToTv(new OrderReadyStatusRequest(order.Id, order.OrderNumber, order.OrderType, order.IsOrderReady));
            return Result.Success;
        }

        [HttpPut("ready-status-list")]
        public async Task<IActionResult> ChangeOrderReadyStatus([FromBody] ListOrderReadyStatusRequest request)
        {
            // Each notice is sent before the single SaveChangesAsync at the end, so displays can
            // show a state that a failed save never stores. An unknown OrderId is skipped.
            foreach (var item in request.Orders)
            {
                var order = await _dbContext.Orders.FirstOrDefaultAsync(x => x.Id == item.OrderId);
                if (order == null)
                {
                    continue;
                }
                order.IsOrderReady = item.IsReady;
                // The property is marked modified explicitly so that the value is written even
                // when it already equals the loaded one.
                _dbContext.Entry(order).Property(x => x.IsOrderReady).IsModified = true;
                await SendOrderStatusChangedRequestToTv(new OrderReadyStatusRequest(order.Id, order.OrderNumber, order.OrderType, order.IsOrderReady));
            }
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }
    }
}
