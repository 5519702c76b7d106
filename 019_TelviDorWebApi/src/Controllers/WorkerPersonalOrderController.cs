/*
 * Serves staff personal orders over HTTP: it lists open ones, reads one with its items, creates
 * and updates them, completes and cancels them, and sets the cooking state of items. Create and
 * update follow the same path. They save the order so its items get ids, then pass those items to
 * SendWorkerPayment. Only when DorroRa accepts do they go on to record the stock outcome, print
 * the added items on the kitchen printer and notify the kitchen desktop. An order is open while
 * Closed is still DateTime.MinValue and IsCanceled is false, and update, complete and cancel
 * refuse any order that is not open.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using TelviDor.Shared.Request;
using Telvidor.Printing.Services;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.Http;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.Services;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.SignalR;
using TelviDor.WebApi.Hubs;
using Microsoft.Extensions.Logging;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Extensions;

namespace TelviDor.WebApi.Controllers
{
    public class WorkerPersonalOrderController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly INotificationManager _orderChangingManager;
        private readonly IKitchenPrintService _kitchenPrintService;
        private readonly IOrderOutcomeService _orderOutcomeService;
        private readonly IRegEditValueProvider _regEditValueProvider;
        /// <summary>
        /// Its boolean answer decides whether create and update keep what they saved, and cancel
        /// asks it before writing anything.
        /// </summary>
        private readonly IDorroRaWorkerOrderPaymentService _dorroRaWorkerOrderPaymentService;
        private readonly IMemoryCache _memoryCache;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<WorkerPersonalOrderController> _logger;

        public WorkerPersonalOrderController(TelviDorDbContext dbContext, INotificationManager orderChangingManager, IKitchenPrintService kitchenPrintService, IOrderOutcomeService orderOutcomeService, 
            IRegEditValueProvider regEditValueProvider, IDorroRaWorkerOrderPaymentService dorroRaWorkerOrderPaymentService, IMemoryCache memoryCache,
            IHubContext<CommonHub> context, ILogger<WorkerPersonalOrderController> logger)
        {
            _dbContext = dbContext;
            _orderChangingManager = orderChangingManager;
            _kitchenPrintService = kitchenPrintService;
            _orderOutcomeService = orderOutcomeService;
            _regEditValueProvider = regEditValueProvider;
            _dorroRaWorkerOrderPaymentService = dorroRaWorkerOrderPaymentService;
            _memoryCache = memoryCache;
            _hubContext = context;
            _logger = logger;
        }

        /// <summary>
        /// Lists only open orders, those never closed and not canceled, as summary rows built
        /// inside the database query. Canceled orders also carry a Closed time, so either filter
        /// alone would exclude them.
        /// </summary>
        [HttpGet("active")]
        public async Task<IEnumerable<PersonalWorkerOrderDto>> GetActiveOrders()
        {
            var models = await _dbContext.WorkerPersonalOrders
                .AsNoTracking()
                .Where(x => x.Closed == DateTime.MinValue)
                .Where(x => x.IsCanceled == false)
                .Select(x => new PersonalWorkerOrderDto
                {
                    Created = x.Created,
                    Id = x.Id,
                    OrderNumber = x.OrderNumber,
                    Total = x.Total
                })
                .ToListAsync();

            return models;
        }

        /// <summary>
        /// Loads the order, its items and each item's product in one query, then maps them to DTOs
        /// in memory, copying only the title, id and price of each product.
        /// </summary>
        [HttpGet("{id}")]
        public async Task<PersonalWorkerOrderAsObjectDto> GetOrder(int id)
        {
            var dbModel = await _dbContext.WorkerPersonalOrders
                .AsNoTracking()
                .Include(x => x.WorkerPersonalOrderItems)
                .ThenInclude(x => x.Product)
                .FirstOrDefaultAsync(x => x.Id == id);

            return new PersonalWorkerOrderAsObjectDto
            {
                Id = dbModel.Id,
                Comment = dbModel.Comment,
                Created = dbModel.Created,
                OrderNumber = dbModel.OrderNumber,
                Total = dbModel.Total,
                TotalDiscount = dbModel.TotalDiscount,
                WorkerArticulId = dbModel.WorkerArticulId,
                Items = dbModel.WorkerPersonalOrderItems.Select(x => new PersonalWorkerOrderItemsAsObjectDto
                {
                    Count = x.Count,
                    Total = x.Total,
                    Created = x.Created,
                    GroupNumber = x.GroupNumber,
                    Id = x.Id,
                    Price = x.Price,
                    Product = new Shared.Responses.ProductResponse
                    {
                        Title = x.Product.Title,
                        Id = x.Product.Id,
                        Price = x.Product.Price,
                    },
                    ProductId = x.ProductId,
                    WorkerId = x.WorkerId,
                    WorkerPersonalOrderId = x.WorkerPersonalOrderId
                })
            };
        }

        [HttpPost]
        public async Task<IActionResult> CreateOrder([FromBody] CreateWorkerPersonalOrderRequest request)
        {
            // The acting worker comes from the request rather than the body, and is stored as both
            // creator and closer of the new order.
            var workerId = HttpContext.Request.GetWorkerId();
            var worker = await _dbContext.Workers.FirstOrDefaultAsync(x => x.Id == workerId);

            // Total, TotalDiscount and DiscountPercent are taken from the request as given. Only
            // item totals are computed here, and they are not summed into the order total.
            var preparedModel = new WorkerPersonalOrder
            {
                Created = DateTime.Now,
                Comment = request.Order.Comment,
                CompId = request.Order.CompId,
                Total = request.Order.Total,
                WorkerArticulId = request.Order.WorkerArticulId,
                WorkerCreatedId = worker.Id,
                WorkerPersonalOrderItems = new List<WorkerPersonalOrderItem>(),
                TotalDiscount = request.Order.TotalDiscount,
                DiscountPercent = request.Order.DiscountPercent,
                WorkerClosedId = worker.Id
            };

            // Lines with a zero or negative count are dropped, so counts 2, 0 and 1 give two
            // items. A line with price 50 and count 2 gets the total 100.
            foreach (var item in request.Order.Items.Where(x => x.Count > 0))
            {
                preparedModel.WorkerPersonalOrderItems.Add(new WorkerPersonalOrderItem
                {
                    Count = item.Count,
                    Created = DateTime.Now,
                    GroupNumber = item.GroupNumber,
                    Price = item.Price,
                    ProductId = item.ProductId,
                    Total = item.Price * item.Count,
                    WorkerId = worker.Id
                });
            }

            // The order number is one lowercase letter followed by 1 to 100, for example "k37".
            preparedModel.OrderNumber = GenerateRandomString();

            _dbContext.WorkerPersonalOrders.Add(preparedModel);
            // Saving first gives the order and its items database ids, which SendWorkerPayment
            // sends as OrderId and as each line's Id.
            await _dbContext.SaveChangesAsync();

            var paymentOrderItemDtos = await SendWorkerPayment(preparedModel);
            // A refused payment removes the saved order with a second save, and the request fails
            // before anything is printed, notified or taken from stock.
            if (paymentOrderItemDtos == null)
            {
                _dbContext.WorkerPersonalOrders.Remove(preparedModel);
                await _dbContext.SaveChangesAsync();

                return BadRequest(Result.Fail);
            }

            // Each payment line becomes a kitchen line whose id is the stored item id, so printed
            // lines match stored items.
            var items = paymentOrderItemDtos.Select(t => new OrderItemCustomRepresenter(t.Count, t.Price, t.ProductId, t.Total, false, t.ProductTitle, "", t.PrintProductPropertyItem, DateTime.Now, 1, preparedModel.Id, preparedModel.WorkerCreatedId, default(OrderItemState), default(RemovedOrderItemState), t.Id, 1));

            var kitchenData = new OrderKitchenData(
                preparedModel.Created, 
                preparedModel.Comment, 
                preparedModel.OrderNumber, 
                worker?.Name,
                worker?.Name, 
                string.Empty, 
                string.Empty, 
                0, 
                Domain.Entities.OrderType.PersonalWorkerOrder, 
                items);

            var kitchenModel = await _dbContext.GenerateKitchenModel(kitchenData);

            // A fixed label replaces the order type shown on the printed kitchen ticket.
            kitchenModel.OrderType = "Для сотрудников";

            _kitchenPrintService.Print(kitchenModel);

            // true marks the order as newly created, while UpdateOrder passes false.
            var orderIteChangingEntity = new OrderItemChangingEntity(preparedModel, true, request.CommentToKitchen);

            // Every item of the new order goes into the container, whereas UpdateOrder passes its
            // created and updated items separately.
            var container = OrderItemContainerExtensions.Create(preparedModel.WorkerPersonalOrderItems);
            await _orderChangingManager.NotifyKitchenDesktopOrderCreatedOrUpdated(orderIteChangingEntity, container);

            // Stock is taken only after the payment was accepted, using the saved order id.
            await _orderOutcomeService.MakeOutcomeByPersonalWorkerOrderId(preparedModel.Id);

            // Created in the response is a fresh DateTime.Now rather than the stored value, and
            // the order id is not returned.
            return Ok(Result<WorkerPersonalOrderResponse>.CreateSuccess(new WorkerPersonalOrderResponse
            {
                Created = DateTime.Now,
                Comment = request.Order.Comment,
                Total = request.Order.Total,
                WorkerArticulId = request.Order.WorkerArticulId,
                WorkerCreatedId = worker.Id,
                OrderNumber = preparedModel.OrderNumber
            }));
        }

        /// <summary>
        /// Sends the order's items to DorroRa as the worker's payment; null when DorroRa refuses it.
        /// </summary>
        private async Task<List<PaymentOrderItemDto>> SendWorkerPayment(WorkerPersonalOrder order)
        {
            // Builds one payment line per item, looking up each product by id for its title and
            // print property. WorkerId sent to DorroRa is WorkerArticulId, the worker the order is
            // for, not the creator.
            var paymentOrderItemDtos = new List<PaymentOrderItemDto>();
            foreach (var item in order.WorkerPersonalOrderItems)
            {
                var product = await _dbContext.Products.FindAsync(item.ProductId);
                paymentOrderItemDtos.Add(new PaymentOrderItemDto
                {
                    Count = item.Count,
                    Id = item.Id,
                    Price = item.Price,
                    ProductTitle = product.Title,
                    Total = item.Total,
                    ProductId = product.Id,
                    PrintProductPropertyItem = product.PrintProductPropertyItem
                });
            }

            var paymentResult = await _dorroRaWorkerOrderPaymentService.CreateOrUpdateWorkerPayment(new DorroRaWorkerOrderPaymentDto
            {
                OrderId = order.Id,
                Total = order.Total,
                WorkerId = order.WorkerArticulId,
                OrderNumber = order.OrderNumber,
                PaymentOrderItemDtos = paymentOrderItemDtos,
                DiscountPercent = order.DiscountPercent,
                TotalDiscount = order.TotalDiscount
            });

            // null signals refusal. Callers treat it as failure and otherwise reuse the list as
            // the kitchen lines, so its ids must be the saved item ids.
            return paymentResult ? paymentOrderItemDtos : null;
        }

        /// <summary>
        /// The request carries the whole open order: items it leaves out are removed, items with
        /// an id are updated, the others are added. Payment, stock outcome and kitchen follow.
        /// </summary>
        [HttpPut]
        public async Task<IActionResult> UpdateOrder([FromBody] UpdateWorkerPersonalOrderRequest request)
        {
            var workerId = HttpContext.Request.GetWorkerId();
            var worker = await _dbContext.Workers.FirstOrDefaultAsync(x => x.Id == workerId);
            var order = await _dbContext.WorkerPersonalOrders.Include(x => x.WorkerPersonalOrderItems)
                .FirstOrDefaultAsync(x => x.Id == request.Order.Id);
            if (order == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            // Closed or canceled orders cannot be changed, so the payment and stock of a finished
            // order are never redone.
            if (order.Closed != DateTime.MinValue || order.IsCanceled)
            {
                return BadRequest(Result.CreateFail(Constants.CannotUpdateOrCloseOrderOrderAlreadyClosed));
            }

            // Only header fields are overwritten. Created, OrderNumber and WorkerCreatedId keep
            // their stored values.
            order.Comment = request.Order.Comment;
            order.Total = request.Order.Total;
            order.TotalDiscount = request.Order.TotalDiscount;
            order.DiscountPercent = request.Order.DiscountPercent;
            order.WorkerArticulId = request.Order.WorkerArticulId;

            // A line with count 0 or less counts as absent, so sending count 0 for a stored item
            // deletes it.
            var items = request.Order.Items.Where(x => x.Count > 0).ToList();
            var created = new List<WorkerPersonalOrderItem>();
            var updated = new List<WorkerPersonalOrderItem>();
            // Stored items whose id is not among the request lines are deleted. ToList takes a
            // snapshot because the loop removes from the same collection. For example, stored ids
            // 5, 6 and 7 with request ids 5 and 0 remove 6 and 7, update 5 and add a new item.
            foreach (var removed in order.WorkerPersonalOrderItems.Where(x => items.All(t => t.Id != x.Id)).ToList())
            {
                order.WorkerPersonalOrderItems.Remove(removed);
                _dbContext.WorkerPersonalOrderItems.Remove(removed);
            }

            foreach (var item in items)
            {
                // An id of 0, or an id not found among this order's items, yields a new item, so
                // an id from another order never touches that order.
                var orderItem = item.Id == 0 ? null : order.WorkerPersonalOrderItems.FirstOrDefault(x => x.Id == item.Id);
                if (orderItem == null)
                {
                    orderItem = new WorkerPersonalOrderItem { Created = DateTime.Now, GroupNumber = item.GroupNumber, ProductId = item.ProductId, WorkerId = worker.Id };
                    order.WorkerPersonalOrderItems.Add(orderItem);
                    created.Add(orderItem);
                }
                else if (orderItem.Count != item.Count || orderItem.Price != item.Price)
                {
                    updated.Add(orderItem);
                }

                orderItem.Count = item.Count;
                orderItem.Price = item.Price;
                // The item total is recomputed, for example price 120 and count 3 give 360.
                orderItem.Total = item.Price * item.Count;
            }

            // The saved change is rolled back when DorroRa refuses the new payment.
            using var transaction = await _dbContext.Database.BeginTransactionAsync();
            // The save runs inside the transaction so that new items get ids before
            // SendWorkerPayment reads them.
            await _dbContext.SaveChangesAsync();

            var paymentOrderItemDtos = await SendWorkerPayment(order);
            if (paymentOrderItemDtos == null)
            {
                return BadRequest(Result.Fail);
            }

            // The stock taken for the old items is given back and taken again for the new ones.
            await _orderOutcomeService.RestoreIngredientsAndSemiProductsByWorkerPersonalOrderId(order.Id);
            await _orderOutcomeService.MakeOutcomeByPersonalWorkerOrderId(order.Id);
            // The commit comes only after the payment and both stock calls succeed. An exception
            // from any of them leaves the transaction to roll back when it is disposed.
            await transaction.CommitAsync();

            if (created.Any())
            {
                // Only payment lines matching a created item's id are printed, so the kitchen
                // ticket shows additions and not the whole order.
                var newItems = paymentOrderItemDtos.Where(t => created.Any(c => c.Id == t.Id)).Select(t => new OrderItemCustomRepresenter(t.Count, t.Price, t.ProductId, t.Total, false, t.ProductTitle, "", t.PrintProductPropertyItem, DateTime.Now, 1, order.Id, order.WorkerCreatedId, default(OrderItemState), default(RemovedOrderItemState), t.Id, 1));
                var kitchenModel = await _dbContext.GenerateKitchenModel(new OrderKitchenData(order.Created, order.Comment, order.OrderNumber, worker?.Name, worker?.Name,
                    string.Empty, string.Empty, 0, Domain.Entities.OrderType.PersonalWorkerOrder, newItems));
                kitchenModel.OrderType = "Для сотрудников";
                _kitchenPrintService.Print(kitchenModel);
            }

            // Removed items are not passed, so the kitchen desktop is told only about created and
            // updated ones.
            await _orderChangingManager.NotifyKitchenDesktopOrderCreatedOrUpdated(new OrderItemChangingEntity(order, false, request.CommentToKitchen),
                OrderItemContainerExtensions.Create(created, updated));

            return Ok(Result<WorkerPersonalOrderResponse>.CreateSuccess(new WorkerPersonalOrderResponse
            {
                Created = order.Created,
                Comment = order.Comment,
                Total = order.Total,
                WorkerArticulId = order.WorkerArticulId,
                WorkerCreatedId = order.WorkerCreatedId,
                OrderNumber = order.OrderNumber
            }));
        }

        /// <summary>
        /// Completing stamps the closing time and the closing worker. From then on update, cancel
        /// and this action reject the order.
        /// </summary>
        [HttpPut("complete/{id}")]
        public async Task<IActionResult> CompleteOrder(int id)
        {
            var order = await _dbContext.WorkerPersonalOrders.FirstOrDefaultAsync(x => x.Id == id);
            if (order == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            if (order.Closed != DateTime.MinValue || order.IsCanceled)
            {
                return BadRequest(Result.CreateFail(Constants.CannotUpdateOrCloseOrderOrderAlreadyClosed));
            }

            order.Closed = DateTime.Now;
            order.WorkerClosedId = HttpContext.Request.GetWorkerId();
            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpPut("cancel/{id}")]
        public async Task<IActionResult> CancelOrder(int id)
        {
            var workerId = HttpContext.Request.GetWorkerId();

            // A closed or canceled order cannot be canceled, so its payment is not canceled twice.
            var closed = await CheckOrderCompletedOrCanceled(id);
            if (closed)
            {
                _logger.LogError($"Can not cancel cancel order with id {id}. It already has been closed");

                return BadRequest(Result.CreateFail(Constants.CannotCancelOrderOrderAlreadyClosed));
            }

            // The stub is never loaded. Marking only these three properties modified makes EF Core
            // track it as modified and update just those columns by id. The Closed time is set
            // together with IsCanceled, so a canceled order is also closed.
            var orderToUpdate = new WorkerPersonalOrder
            {
                Id = id,
                WorkerClosedId = workerId,
                Closed = DateTime.Now,
                IsCanceled = true
            };

            _dbContext.Entry(orderToUpdate).Property(x => x.IsCanceled).IsModified = true;
            _dbContext.Entry(orderToUpdate).Property(x => x.Closed).IsModified = true;
            _dbContext.Entry(orderToUpdate).Property(x => x.WorkerClosedId).IsModified = true;

            // DorroRa is asked before the save, and a refusal returns without writing, leaving the
            // order open.
            var paymentResult = await _dorroRaWorkerOrderPaymentService.OrderCanceld(orderToUpdate.Id);

            if (!paymentResult)
            {
                return BadRequest(Result.Fail);
            }

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        /// <summary>
        /// Each listed item is loaded and given the new state, and one save at the end writes them
        /// all together.
        /// </summary>
        [HttpPut("change-orderitem-state")]
        public async Task<IActionResult> ChangeState(ChangeOrderItemsState state)
        {
            foreach (var id in state.OrderItemsListId)
            {
                var item = await _dbContext.WorkerPersonalOrderItems.FirstOrDefaultAsync(x => x.Id == id);

                item.OrderItemState = state.State;

                // StartedCooking stamps the start time, and Completed stamps the completion time.
                // Any other state changes only the state field.
                if(item.OrderItemState == OrderItemState.StartedCooking)
                {
                    item.StartedCookingAt = DateTime.Now;
                }
                else if(item.OrderItemState == OrderItemState.Completed)
                {
                    item.CompletedDate = DateTime.Now;

                    // An item completed without ever being started gets a start equal to its
                    // completion, so its cooking time comes out as zero.
                    if(!item.StartedCookingAt.HasValue)
                    {
                        item.StartedCookingAt = item.CompletedDate;
                    }
                }
            }

            await _dbContext.SaveChangesAsync();

            return Ok();
        }

        /// <summary>
        /// Marks items completed through stubs without loading them, as CancelOrder does. Unlike
        /// ChangeState, StartedCookingAt is left untouched, and all the ids are written in one
        /// save.
        /// </summary>
        [HttpPut("order-item-ready")]
        public async Task<IActionResult> MakeOrderItemsAsReady([FromBody] IEnumerable<int> idList)
        {
            foreach (var id in idList)
            {
                var dbModel = new WorkerPersonalOrderItem 
                { 
                    Id = id, 
                    CompletedDate = DateTime.Now,
                    OrderItemState = OrderItemState.Completed
                };

                _dbContext.Entry(dbModel).Property(x => x.CompletedDate).IsModified = true;
                _dbContext.Entry(dbModel).Property(x => x.OrderItemState).IsModified = true;
            }

            await _dbContext.SaveChangesAsync();

            return Ok();
        }

        /// <summary>
        /// Returns true when the order is closed or canceled, and false when it is open or does not
        /// exist.
        /// </summary>
        private async Task<bool> CheckOrderCompletedOrCanceled(int orderId)
        {
            var order = await _dbContext.WorkerPersonalOrders.AsNoTracking().FirstOrDefaultAsync(x => x.Id == orderId);
            if (order == null)
            {
                return false;
            }

            if (order.Closed != DateTime.MinValue)
            {
                return true;
            }

            if (order.IsCanceled)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so 101 gives numbers 1 to 100 and 'z' + 1 still
        /// lets 'z' be chosen. The result has two to four characters, such as "q5" or "a100".
        /// </summary>
        private string GenerateRandomString()
        {
            var random = new Random();
            var randomNumber = random.Next(1, 101);
            var pseudoRandomChar = (Char)random.Next('a', 'z' + 1);
            var value = $"{pseudoRandomChar}{randomNumber}";

            return value;
        }
    }
}
