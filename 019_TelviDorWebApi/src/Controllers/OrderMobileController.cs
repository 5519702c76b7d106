/*
 * Exposes HTTP endpoints through which mobile clients list open take-away orders, create table and
 * take-away orders, and edit the items of an open table order. Every write action follows the same
 * path. It looks up the open shift and the products, consumes ready-product stock, saves the order
 * through the db context, and prints a kitchen ticket. It then broadcasts the result to all
 * SignalR clients, forwards warehouse changes to the call center in the background, and queues
 * synchronization records that SaveBuilded persists as the last step. Stock shortages come back as
 * a dedicated failure result, and any other exception becomes a generic BadRequest.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Domain.Dtos;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Domain.Services;
using TelviDor.Infrastructure.Context;
using TelviDor.Infrastructure.Exceptions;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TelviDor.Shared.Models;
using TelviDor.Shared.Request;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Mapper;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using TelviDor.Shared.Exceptions;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Models.Request;
using Telvidor.Printing.Services;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// All actions share one db context, so tracked changes from earlier steps in an action are
    /// saved by that action's later SaveChangesAsync calls.
    /// </summary>
    public class OrderMobileController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IKitchenPrintService _kitchenPrintService;
        private readonly IReadyProductConsumptionDataService _readyProductConsumptionDataService;
        private readonly ICallCenterReadyProductWarehouseApiService _callCenterReadyProductWarehouseApiService;
        private readonly ISynchronizationMapperProvider _synchronizationMapperProvider;
        private readonly ILogger<OrderMobileController> _logger;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IHubContext<CommonHub> _hubContext;

        /// <summary>
        /// Read once in the constructor, this flag decides whether warehouse count changes are
        /// forwarded to the call center.
        /// </summary>
        public bool IsFoodPoint { get; set; }

        public OrderMobileController(
            TelviDorDbContext dbContext, 
            ISynchronizationModelCreator synchronizationModelCreator,
            IKitchenPrintService kitchenPrintService,
            IReadyProductConsumptionDataService readyProductConsumptionDataService,
            ICallCenterReadyProductWarehouseApiService callCenterReadyProductWarehouseApiService,
            ISynchronizationMapperProvider synchronizationMapperProvider,
            ILogger<OrderMobileController> logger,
            IRegEditValueProvider regEditValueProvider,
            IHubContext<CommonHub> hubContext)
        {
            _dbContext = dbContext;
            _kitchenPrintService = kitchenPrintService;
            _readyProductConsumptionDataService = readyProductConsumptionDataService;
            _callCenterReadyProductWarehouseApiService = callCenterReadyProductWarehouseApiService;
            _synchronizationMapperProvider = synchronizationMapperProvider;
            _logger = logger;
            _regEditValueProvider = regEditValueProvider;
            _hubContext = hubContext;
            IsFoodPoint = _regEditValueProvider.IsFoodPoint;

            _synchronizationModelCreator = synchronizationModelCreator;
            // Hands the mapper provider the same creator whose Builder the actions fill directly.
            // The MapOrder/MapOrderItem calls and the explicit AddNew/Delete calls therefore land
            // together before SaveBuilded runs.
            _synchronizationMapperProvider.SetSynchronizationBuilder(SynchronizationModelCreator);
        }

        [HttpGet("take-away-list")]
        public async Task<PaginationObjectEx<TakeAwayOrderDTO>> GetTakeAwayOrdersList(int currentPage, int pageSize)
        {
            // An order counts as open while Closed still holds DateTime.MinValue. The worker
            // subqueries give Id 0 and an empty name when WorkerCreateId is null. The same query
            // feeds both the count and the page.
            var query = _dbContext.Orders
                .Where(x => x.Closed == DateTime.MinValue && x.OrderType == OrderType.TakeAway)
                .Select(x => new TakeAwayOrderDTO
                {
                    Created = x.Created,
                    OrderId = x.Id,
                    OrderNumber = x.OrderNumber,
                    Total = x.Total,
                    IsReady = x.IsOrderReady,
                    WorkerCreatedId = x.WorkerCreateId != null ? _dbContext.Workers.FirstOrDefault(z => z.Id == x.WorkerCreateId).Id : 0,
                    WorkerFIO = x.WorkerCreateId != null ? _dbContext.Workers.FirstOrDefault(z => z.Id == x.WorkerCreateId).Name : ""
                });

            // The count runs over the full filtered set, so ItemsCount reports all open take-away
            // orders, not just the returned page.
            var totalRecords = await query.CountAsync();

            // currentPage is 1-based. For example, currentPage 3 with pageSize 20 skips 40 rows
            // and takes the next 20, newest first.
            var result = await query
                    .OrderByDescending(x => x.Created)
                    .Skip((currentPage - 1) * pageSize)
                    .Take(pageSize)
                    .AsNoTracking()
                    .ToListAsync();

            // With currentPage 3, pageSize 20 and 65 records, 60 < 65 means there is a next page.
            // With exactly 60 records there is none.
            var hasNextPage = currentPage * pageSize < totalRecords;
            var hasPreviousPage = currentPage > 1;

            string nextPageUrl = null;
            string prevPageUrl = null;

            if (hasNextPage)
            {
                // The link is rebuilt from the request's own scheme and host, keeping the same
                // pageSize and shifting the page by one.
                nextPageUrl = string.Format("{0}://{1}/api/v1/take-away-list/?currentPage={2}&pageSize={3}", Request.Scheme, Request.Host, currentPage + 1, pageSize);
            }

            if (hasPreviousPage)
            {
                prevPageUrl = string.Format("{0}://{1}/api/v1/take-away-list/?currentPage={2}&pageSize={3}", Request.Scheme, Request.Host, currentPage - 1, pageSize);
            }

            return new PaginationObjectEx<TakeAwayOrderDTO>()
            {
                ItemsCount = totalRecords,
                Items = result,
                CurrentPage = currentPage,
                HasNextPage = hasNextPage,
                HasPreviousPage = hasPreviousPage,
                PageSize = pageSize,
                NextPage = nextPageUrl,
                PreviousPage = prevPageUrl
            };
        }

        [HttpPost("create-order")]
        public async Task<IActionResult> CreateOrder([FromBody] Order order)
        {
            try
            {
                // Picks the newest shift that is still open, by highest Id. When none is open,
                // ShiftId becomes null. Any ShiftId sent by the client is always overwritten here.
                var currenShift = await _dbContext.Shifts.OrderByDescending(x => x.Id).FirstOrDefaultAsync(x => x.Closed == DateTime.MinValue);
                order.ShiftId = currenShift?.Id;

                foreach (var orderItem in order.OrderItems)
                {
                    // Every item of a newly created order goes into group 1. UpdateOrder later
                    // numbers additional rounds from max + 1.
                    orderItem.GroupNumber = 1;
                }

                // A table may hold only one open table order. Take-away orders are not counted, so
                // they never block a table.
                var orderAlreadyExist = await _dbContext.Orders.FirstOrDefaultAsync(z => z.Closed == DateTime.MinValue && z.TableModelId == order.TableModelId && z.OrderType == OrderType.Table);

                if (orderAlreadyExist != null)
                {
                    var message = "Can not create order from mobile, table already has order";
                    _logger.LogError(message);
                    return BadRequest(message);
                }

                foreach (var item in order.OrderItems)
                {
                    // Copies the product's UseInServicePercentage onto each item, so the service
                    // charge split comes from the catalogue and not from the client.
                    item.UseInServicePercentage = (await _dbContext.Products.AsNoTracking().Select(x => new { UseInServicePercentage = x.UseInServicePercentage, Id = x.Id}).FirstOrDefaultAsync(x => x.Id == item.ProductId)).UseInServicePercentage;
                }

                TableModel tableModel = await _dbContext.Tables.FirstOrDefaultAsync(x => x.Id == order.TableModelId);
                // The hall's Percent becomes the order's service percentage, so it is set before
                // CalculateTotals runs.
                Hall hall = await _dbContext.Halls.FirstOrDefaultAsync(x => x.Id == tableModel.HallId);

                // Stock is consumed before the order is saved. A
                // NotEnoughReadyProductInWarehouseException thrown here is turned into the
                // ReadyProductNotEnoughInWarehouse failure below, before anything else is written
                // or printed.
                var readyProductWarehouses = await _readyProductConsumptionDataService.ConsumeReadyProductsWhenCreateOrder(order.OrderItems);
                order.ServicePercentage = hall.Percent;
                order.CompId = "Mobile";

                // Total and PayedTotal must be filled before CreateDefaultNewOrder saves the
                // order, since the totals come from the items and percentages set above.
                var totalDto = order.CalculateTotals();
                order.PayedTotal = totalDto.PayedTotal;
                order.Total = totalDto.Total;

                await CheckOrderItems(order);

                var orderNew = await _dbContext.CreateDefaultNewOrder(order, Enumerable.Empty<PaymentOrderDto>(), string.Empty);
                var kitchenPrintModel = await _dbContext.GenerateKitchenModel(order);
                // The kitchen ticket is built from the submitted order, so it lists every item of
                // the new order.
                _kitchenPrintService.Print(kitchenPrintModel);

                // Uses order.Id, which is why this call comes only after CreateDefaultNewOrder.
                await _readyProductConsumptionDataService.SaveWhenCreatedOrder(order.Id);

                var tableModelDto = new TableModelDTO
                {
                    Created = order.Created,
                    CreatedByWorkerId = order.WorkerCreateId ?? 0,
                    GuestCount = order.GuestCount,
                    HallId = tableModel.HallId,
                    HasOrder = true,
                    OrderId = order.Id,
                    OrderNumber = order.OrderNumber,
                    TableTitle = tableModel.Title,
                    Total = order.Total * order.ServicePercentage / 100 + order.Total,
                    TableModelId = tableModel.Id
                };

                // Broadcasts to every connected client so that table views can show the new order.
                await _hubContext.Clients.All.SendAsync("OrderCreatedOrUpdatedFromMobile", tableModelDto);

                // Not awaited: the call center update runs in the background and cannot fail the
                // request.
                TrySendRequestToCallCenter(readyProductWarehouses);
                await _synchronizationMapperProvider.MapOrder(orderNew);

                // Warehouse changes are queued for synchronization alongside the mapped order and
                // are persisted together by SaveBuilded.
                SynchronizationModelCreator.Builder.AddNew
                    (readyProductWarehouses.Select(w => MapperHelper.Map(w)), 173);

                await SynchronizationModelCreator.SaveBuilded();

                return Ok(new Result<Order>
                {
                    IsSuccess = true,
                    Value = orderNew
                });
            }
            catch (NotEnoughReadyProductInWarehouseException ex)
            {
                // Reports which product ran short, so the client can tell the user what is
                // missing.
                _logger.LogError("Create table order from mobile NotEnoughReadyProductInWarehouseException productId-{0}", ex.ProductId);
                return BadRequest(Result<Order>.CreateFail(null, Constants.ReadyProductNotEnoughInWarehouse, ex.ProductId));
            }
            catch (Exception ex)
            {
                _logger.LogError("Create mobile order {0}", ex.Message);
                return BadRequest(Result.Fail);
            }
        }


        [HttpPut("update-order")]
        public async Task<IActionResult> UpdateOrder([FromBody] UpdateOrderMobileRequest request)
        {
             // The order is read before the try block, so it is the client's version of the full
             // item list, including items that keep their Id.
             var order = request.Order;

            try
            {
                var errorMessage = string.Empty;

                var worker = await _dbContext.Workers.AsNoTracking()
                    .FirstOrDefaultAsync(x => x.Id == request.WorkerId);

                if (worker == null)
                {
                    errorMessage = $"Can not find worker with id {request.WorkerId}";
                    _logger.LogError(errorMessage);
                    return BadRequest(errorMessage);
                }

                // This lookup is tracked, so the later changes to totals and ChequePrinted on
                // existedOrder are saved by SaveChangesAsync.
                var existedOrder = await _dbContext.Orders
                    .FirstOrDefaultAsync(x => x.Id == order.Id);

                if (existedOrder == null)
                {
                    errorMessage = $"Can find order with id {order.Id}";
                    _logger.LogError(errorMessage);
                    return BadRequest(errorMessage);
                }

                // Closed orders are never edited, whatever the worker's rights.
                if (existedOrder.Closed != DateTime.MinValue)
                {
                    errorMessage = $"Can not update order with id {existedOrder.Id}. It already has been closed";
                    _logger.LogError(errorMessage);
                    return BadRequest(errorMessage);
                }

                // Editing is blocked only when three things hold together: the setting locks
                // orders after a cheque is printed, the worker has no override right, and this
                // order's cheque is already printed.
                var orderIsLocked = await IsOrderLockedState();

                if (orderIsLocked && !worker.CanModifyOrderBeignOrderLocked && existedOrder.ChequePrinted)
                {
                    errorMessage = "Can not update order it's locked";
                    _logger.LogError(errorMessage);
                    return BadRequest(errorMessage);
                }

                // This order is used only for the kitchen ticket. It is filled later with just the
                // added and removed quantities, never with the whole order.
                var orderForKitchen = new Order
                {
                    Id = order.Id,
                    WorkerCreateId = worker.Id,
                    Comment = order.Comment,
                    Created = DateTime.Now,
                    OrderType = OrderType.Table,
                    OrderNumber = existedOrder.OrderNumber,
                    OrderItems = new List<OrderItem>(),
                    TableModelId = existedOrder.TableModelId,
                };

                // Read without tracking and used as the list of stored items not yet matched. Each
                // match is removed from it, so whatever remains was dropped by the client.
                var existedOrderItems = await _dbContext.OrderItems.AsNoTracking()
                    .Where(x => x.OrderId == order.Id)
                    .ToListAsync();

                var usedOrderItems = new HashSet<OrderItem>();
                var shouldRemovedOrderItemsToPrinter = new HashSet<OrderItem>();
                var newAddedOrderItemsToPrinter = new HashSet<OrderItem>();

                var total = 0M;
                var totalWithServicePercentage = 0M;
                var groupNumber = 1;

                // MaxAsync over an empty set of non-nullable values throws, so the existence check
                // comes first. With stored groups 1 and 2, new items get group 3.
                var existGroupNumber = await _dbContext.OrderItems.AnyAsync(x => x.OrderId == request.Order.Id);

                if (existGroupNumber)
                {
                    groupNumber = await _dbContext.OrderItems
                        .Where(x => x.OrderId == request.Order.Id)
                        .MaxAsync(x => x.GroupNumber) + 1;
                }

                // One permission covers both lowering an item's count and dropping an item
                // entirely.
                var canRemoveProductCount = worker.CanRemoveOrderItem;

                foreach (var item in order.OrderItems)
                {
                    var product = await _dbContext.Products.FindAsync(item.ProductId);
                    item.UseInServicePercentage = product.UseInServicePercentage;
                    // Item totals are recomputed on the server from count and price. For example,
                    // a count of 2.5 at a price of 4 gives 10.
                    item.Total = (decimal)item.Count * item.Price;
                    total += item.Total;

                    if (product.UseInServicePercentage)
                    {
                        // Only items whose product takes part in the service charge add to this
                        // sum, which later drives the broadcast total.
                        totalWithServicePercentage += item.Total;
                    }

                    // Id 0 marks an item the client added. It gets the current worker, the
                    // worker's percent and the new group number.
                    if (item.Id == 0)
                    {
                        item.WorkerId = worker.Id;
                        item.WorkerPercent = (decimal)worker.Percent;
                        item.GroupNumber = groupNumber;
                        item.UseInServicePercentage = product.UseInServicePercentage;

                        newAddedOrderItemsToPrinter.Add(item);
                        _dbContext.OrderItems.Add(item);

                        await _synchronizationMapperProvider.MapOrderItem(item);
                    }
                    else
                    {
                        usedOrderItems.Add(item);
                        var orderItem = existedOrderItems.FirstOrDefault(x => x.Id == item.Id);

                        // A client Id with no stored row for this order is logged and skipped, so
                        // the row is neither updated nor counted as removed.
                        if (orderItem == null)
                        {
                            _logger.LogWarning($"Can not find orderitem {item.Id} with order {order.Id}");
                            continue;
                        }

                        existedOrderItems.Remove(orderItem);

                        // Items whose count did not change produce no kitchen entry, are not
                        // marked modified and are not re-synchronized.
                        if (orderItem.Count != item.Count)
                        {
                            if (orderItem.Count > item.Count)
                            {
                                // A stored count of 5 with a requested 3 yields a removal of 2,
                                // sent to the kitchen and recorded as removed.
                                var removedCount = orderItem.Count - item.Count;

                                shouldRemovedOrderItemsToPrinter.Add(new OrderItem
                                {
                                    Id = item.Id,
                                    Count = removedCount,
                                    ProductId = item.ProductId,
                                    WorkerId = worker.Id,
                                    Price = item.Price,
                                    Total = item.Price * (decimal)item.Count,
                                    OrderId = order.Id
                                });

                                // The rejection comes before SaveChangesAsync runs, so this action
                                // saves nothing from the request.
                                if (!canRemoveProductCount)
                                {
                                    return BadRequest("Worker can not remove orderItem");
                                }
                            }
                            else
                            {
                                // A stored count of 2 with a requested 5 sends only the extra 3 to
                                // the kitchen, as a new line.
                                var count = item.Count - orderItem.Count;

                                newAddedOrderItemsToPrinter.Add(new OrderItem
                                {
                                    Count = count,
                                    ProductId = item.ProductId,
                                    WorkerId = item.WorkerId,
                                    Total = item.Price * (decimal)item.Count
                                });
                            }

                            // Only Price, Count and Total are flagged, so the update writes just
                            // these columns of the client's item.
                            _dbContext.Entry(item).Property(x => x.Price).IsModified = true;
                            _dbContext.Entry(item).Property(x => x.Count).IsModified = true;
                            _dbContext.Entry(item).Property(x => x.Total).IsModified = true;

                            await _synchronizationMapperProvider.MapOrderItem(item);
                        }
                    }
                }

                // Leftover stored items were dropped by the client. Dropping them needs the
                // removal right.
                if (existedOrderItems.Any() && !canRemoveProductCount)
                {
                    return BadRequest("Worekr can not remove orderItem");
                }

                foreach (var dto in existedOrderItems)
                {
                    dto.WorkerId = worker.Id;
                    shouldRemovedOrderItemsToPrinter.Add(dto);

                    // Deletes by key through a stub that carries only the Id. The stored row was
                    // loaded without tracking and is kept for the kitchen and sync records.
                    _dbContext.OrderItems.Remove(new OrderItem {Id = dto.Id});
                    await _synchronizationMapperProvider.MapRemovedOrderItem(dto);
                }

                // Any change clears ChequePrinted, so the lock check above no longer blocks edits
                // until a new cheque is printed.
                if (shouldRemovedOrderItemsToPrinter.Any() || newAddedOrderItemsToPrinter.Any())
                {
                    existedOrder.ChequePrinted = false;
                    _dbContext.Entry(existedOrder).Property(x => x.ChequePrinted).IsModified = true;
                }

                // Stock is consumed for added quantities and handed the removals. A shortage ends
                // the request before SaveChangesAsync.
                var warehouses = await _readyProductConsumptionDataService
                    .ConsumeReadyProductsWhenUpdateOrder(newAddedOrderItemsToPrinter, shouldRemovedOrderItemsToPrinter);

                var removedItems = new List<RemovedOrderItem>();
                // Removal history is built here from the positive counts, before the kitchen step
                // below turns them negative.
                foreach (var item in shouldRemovedOrderItemsToPrinter)
                {
                    var removedItem = new RemovedOrderItem
                    {
                        Count = item.Count,
                        GroupNumber = item.GroupNumber,
                        OrderId = order.Id,
                        Price = item.Price,
                        ProductId = item.ProductId,
                        RemovedDate = DateTime.Now,
                        WorkerId = item.WorkerId,
                        Total = (decimal)item.Count * item.Price,
                    };

                    removedItems.Add(removedItem);
                    _dbContext.Add(removedItem);
                }

                // The stored service and discount percentages override the client's values, so the
                // client cannot change them through this call.
                order.ServicePercentage = existedOrder.ServicePercentage;
                order.DiscountPercent = existedOrder.DiscountPercent;

                var totalDto = order.CalculateTotals();
                existedOrder.Total = totalDto.Total;
                existedOrder.PayedTotal = totalDto.PayedTotal;
                existedOrder.TotalDiscount = totalDto.TotalDiscount;

                _dbContext.Entry(existedOrder).Property(x => x.Total).IsModified = true;
                _dbContext.Entry(existedOrder).Property(x => x.PayedTotal).IsModified = true;
                _dbContext.Entry(existedOrder).Property(x => x.TotalDiscount).IsModified = true;


                var existedPayments = await _dbContext.OrderPayments.Where(x => x.OrderId == order.Id).ToListAsync();
                OrderPayment newOrderPayment = null;

                // Payments are rebuilt only when they no longer match. For example, stored
                // payments of 30 and 20 against a new PayedTotal of 65 are both deleted and
                // replaced by a single cash payment of 65.
                if (existedPayments.Sum(x => x.PaymentAmount) != totalDto.PayedTotal)
                {
                    foreach (var orderPayment in existedPayments)
                    {
                        _dbContext.Entry(orderPayment).State = EntityState.Deleted;
                        this.SynchronizationModelCreator.Builder.Delete(MapperHelper.Map(orderPayment), 389);
                    }

                    newOrderPayment = new OrderPayment
                    {
                        OrderId = existedOrder.Id,
                        PaymentAmount = totalDto.PayedTotal,
                        PaymentMethod = PaymentMethod.Cash,
                    };

                    _dbContext.OrderPayments.Add(newOrderPayment);
                }

                // One save commits item updates, inserts and deletes, removal history, order
                // totals and payment changes together.
                await _dbContext.SaveChangesAsync();
                await _synchronizationMapperProvider.MapRemovedOrderItems(removedItems);

                if (newOrderPayment != null)
                {
                    // Queued only when a replacement payment was created, matching the deletions
                    // queued for the old payments.
                    this.SynchronizationModelCreator.Builder.AddNew(MapperHelper.Map(newOrderPayment), 409);
                }
              
                foreach (var orderItem in newAddedOrderItemsToPrinter)
                {
                    orderForKitchen.OrderItems.Add(orderItem);
                }

                // Removed lines are negated so the kitchen ticket shows them as negative
                // quantities. These instances are untracked or stubs, and the save has already
                // happened, so the negative values reach only the ticket.
                foreach (var orderItem in shouldRemovedOrderItemsToPrinter)
                {
                    orderItem.Total *= -1;
                    orderItem.Count *= -1;

                    orderForKitchen.OrderItems.Add(orderItem);
                }

                var kitchenModel = await _dbContext.GenerateKitchenModel(orderForKitchen);
                _kitchenPrintService.Print(kitchenModel);

                var tableModelDto = new TableModelDTO
                {
                    Created = order.Created,
                    CreatedByWorkerId = order.WorkerCreateId ?? 0,
                    GuestCount = order.GuestCount,
                    HasOrder = true,
                    OrderId = existedOrder.Id,
                    OrderNumber = existedOrder.OrderNumber,
                    Total = (totalWithServicePercentage * existedOrder.ServicePercentage / 100) + existedOrder.Total,
                    TableModelId = existedOrder.TableModelId.GetValueOrDefault()
                };

                await _hubContext.Clients.All.SendAsync("OrderCreatedOrUpdatedFromMobile", tableModelDto);

                // Take-away orders also ask connected clients to print the order.
                // AutoCompleteOrder false leaves the order open.
                if (existedOrder.OrderType == OrderType.TakeAway)
                {
                    await _hubContext.Clients.All.SendAsync("PrintOrder", new PrintOrderRequest
                    {
                        OrderId = existedOrder.Id,
                        AutoCompleteOrder = false
                    });
                }

                // Runs in the background like in CreateOrder, using the warehouse changes from
                // this update.
                TrySendRequestToCallCenter(warehouses);

                await _synchronizationMapperProvider.MapOrder(existedOrder);
                this.SynchronizationModelCreator.Builder.AddNew(warehouses.Select(w => MapperHelper.Map(w)), 445);

                await this.SynchronizationModelCreator.SaveBuilded();

                return Ok();
            }
            catch (NotEnoughReadyProductInWarehouseException ex)
            {
                _logger.LogError("Update table order from mobile NotEnoughReadyProductInWarehouseException productId-{0}", ex.ProductId);
                return BadRequest(Result<Order>.CreateFail(null, Constants.ReadyProductNotEnoughInWarehouse, ex.ProductId));
            }
            catch (Exception ex)
            {
                _logger.LogError("Update mobile order {0}", ex.Message);
                return BadRequest(Result.Fail);
            }
        }

        [HttpPost("create-take-away-order")]
        public async Task<IActionResult> CreateTakeAwayOrder([FromBody] CreateTakeAwayOrderFromMobile request)
        {
            var order = request.Order;

            try
            {
                // Unlike CreateOrder, a ShiftId sent by the client is kept here. The newest open
                // shift is used only when none was given.
                var currenShift = await _dbContext.Shifts.OrderByDescending(x => x.Id).FirstOrDefaultAsync(x => x.Closed == DateTime.MinValue);

                if (order.ShiftId == null)
                {
                    order.ShiftId = currenShift?.Id;
                }

                foreach (var orderItem in order.OrderItems)
                {
                    orderItem.GroupNumber = 1;
                }

                // No table or hall is involved here, so no service percentage is set from a hall
                // before the order is created.
                var readyProductWarehouses = await _readyProductConsumptionDataService.ConsumeReadyProductsWhenCreateOrder(order.OrderItems);
                order.CompId = "Mobile";
                order.OrderType = OrderType.TakeAway;

                var newOrder = await _dbContext.CreateDefaultNewOrder(order, Enumerable.Empty<PaymentOrderDto>(), string.Empty);

                // Printing uses the submitted order, so every item goes on the kitchen ticket.
                var kitchenModel = await _dbContext.GenerateKitchenModel(order);
                _kitchenPrintService.Print(kitchenModel);

                await _readyProductConsumptionDataService.SaveWhenCreatedOrder(order.Id);

                // For a new order, every item is passed as changed, so listeners see the whole
                // order as new.
                await NotifyOrderChangedOrCreated(newOrder, newOrder.OrderItems, string.Empty);

                await SendNewOrderRequestToTv(newOrder);

                await _hubContext.Clients.All.SendAsync("PrintOrder", new PrintOrderRequest
                {
                    OrderId = order.Id,
                    AutoCompleteOrder = false
                });

                TrySendRequestToCallCenter(readyProductWarehouses);

                await _synchronizationMapperProvider.MapOrderAndOrderItems(newOrder);
                this.SynchronizationModelCreator.Builder.AddNew(readyProductWarehouses.Select(x => MapperHelper.Map(x)), 494);

                await this.SynchronizationModelCreator.SaveBuilded();

                // The client gets a mapped response DTO rather than the entity, unlike
                // CreateOrder.
                return Ok(new Result<OrderDtoResponse>
                {
                    IsSuccess = true,
                    Value = newOrder.Map()
                });
            }
            catch (NotEnoughReadyProductInWarehouseException ex)
            {
                _logger.LogError("Create table order from mobile NotEnoughReadyProductInWarehouseException productId-{0}", ex.ProductId);
                return BadRequest(Result<Order>.CreateFail(null, Constants.ReadyProductNotEnoughInWarehouse, ex.ProductId));
            }
            catch (Exception ex)
            {
                _logger.LogError("Create mobile order {0}", ex.Message);
                return BadRequest(Result.Fail);
            }
        }
        /// <summary>
        /// Builds two item lists, all items and changed items, each enriched with product title and
        /// group. It then broadcasts them as one OrderedProductDto.
        /// </summary>
        private async Task NotifyOrderChangedOrCreated(Order order, IEnumerable<OrderItem> changedOrderItems, string kitchenComment)
        {
            var orderedProduct = new OrderedProductDto
            {
                Created = order.Created,
                OrderId = order.Id,
                OrderNumber = order.OrderNumber,
                Total = order.Total,
                KitchenComment = kitchenComment
            };

            var items = new List<OrderedProductItemDto>();

            // Looks up each item's product. FindAsync can answer from entities already tracked by
            // the context before it queries the database.
            foreach (var item in order.OrderItems)
            {
                var t = await _dbContext.Products.FindAsync(item.ProductId);

                var ofp = new OrderedProductItemDto
                {
                    Count = item.Count,
                    Created = item.Created,
                    OrderId = item.OrderId,
                    OrderItemId = item.Id,
                    ProductId = item.ProductId,
                    ProductTitle = t.Title,
                    ProductGroupId = t.ProductGroupId,
                    State = item.OrderItemState
                };

                items.Add(ofp);
            }

            var changed = new List<OrderedProductItemDto>();

            foreach (var item in changedOrderItems)
            {
                var t = await _dbContext.Products.FindAsync(item.ProductId);

                var ofp = new OrderedProductItemDto
                {
                    Count = item.Count,
                    Created = item.Created,
                    OrderId = item.OrderId,
                    OrderItemId = item.Id,
                    ProductId = item.ProductId,
                    ProductTitle = t.Title,
                    ProductGroupId = t.ProductGroupId,
                    State = item.OrderItemState
                };

                changed.Add(ofp);
            }

            orderedProduct.OrderItems = items;
            orderedProduct.ChangedOrderItems = changed;

            await _hubContext.Clients.All.SendAsync("OrderCreatedOrUpdated", orderedProduct);
        }

        private void TrySendRequestToCallCenter(IEnumerable<ReadyProductWarehouseDtos> readyProductWarehouses)
        {
            if (IsFoodPoint)
            {
                // Runs only for food points. Any failure inside the background task is swallowed,
                // so the call center link never affects the HTTP response.
                Task.Run(async () =>
                {
                    try
                    {
                        var toSend = readyProductWarehouses.Map();
                        await _callCenterReadyProductWarehouseApiService.ChangeReadyProductWarehouseCount(toSend);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        private async Task SendNewOrderRequestToTv(Order order)
        {
            // Broadcasts the new order's creation time, number and id to every connected client.
            await _hubContext.Clients.All.SendAsync("NewOrderCreated", new OrderForTvRequest(order.Created, order.OrderNumber, order.Id, false));
        }

        private async Task CheckOrderItems(Order order)
        {
            // Grouping by product means each product is looked up once, however many items share
            // it.
            var groupedProducts = order.OrderItems.GroupBy(x => x.ProductId);

            foreach (var gr in groupedProducts)
            {
                var product = await _dbContext.Products.FindAsync(gr.Key);

                foreach (var item in gr)
                {
                    item.UseInServicePercentage = product.UseInServicePercentage;
                }
            }
        }

        private async Task<bool> IsOrderLockedState()
        {
            // The first ApplicationSetting row is the source of the lock rule used by UpdateOrder.
            var setting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            return setting.LockOrderAfterChequePrinted;
        }
    }
}
