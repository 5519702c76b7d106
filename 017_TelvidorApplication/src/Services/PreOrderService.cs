/*
 * Manages pre-orders (bookings with items and prepayments) stored through the database context: it
 * lists and loads them, creates and edits them, cancels them, and accepts one by turning it into a
 * billed order. Create and Update both resolve a worker shift and a customer, build items from
 * current product prices, and run ValidatePreOrder before saving. Prepayments are never deleted:
 * cancelling one sets its state to Cancel, or to CancelServed when the shift that took it is
 * closed. Readers leave those cancelled prepayments out of amounts and lists. AcceptPreOrder
 * copies the pre-order into a new Order, links the two, and returns an OrderResponse built from
 * the saved order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Constants = TelviDor.Shared.Constants;
using Result = TelviDor.Shared.Responses.Result;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// Every write goes through the one injected context, so all entities touched in a single call
    /// are saved together by its SaveChangesAsync.
    /// </summary>
    public class PreOrderService : IPreOrderService
    {
        
        #region Const

        /// <summary>
        /// Shared unit of work; entities loaded or added by the private helpers stay tracked here
        /// until the public method saves.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Used only when accepting a hall pre-order, to find out whether the target table is
        /// merged or already has an open order.
        /// </summary>
        private readonly ITableOrderService _tableOrderService;
        /// <summary>
        /// Turns phone number and address input into customer and address ids for Create and
        /// Update.
        /// </summary>
        private readonly ICustomerHandleService _customerHandleService;
        /// <summary>
        /// Supplies the next order number for an order type when a pre-order is accepted.
        /// </summary>
        private readonly IOrderNumberProvider _orderNumberProvider;
        /// <summary>
        /// Resolves the shift a worker is acting in; Create, Cancel and the prepayment update fail
        /// with its error code when there is none.
        /// </summary>
        private readonly IShiftQueryService _shiftService;
        
        public PreOrderService(TelviDorDbContext dbContext, ITableOrderService tableOrderService, ICustomerHandleService customerHandleService, IOrderNumberProvider orderNumberProvider, IShiftQueryService shiftService)
        {
            _dbContext = dbContext;
            _tableOrderService = tableOrderService;
            _customerHandleService = customerHandleService;
            _orderNumberProvider = orderNumberProvider;
            _shiftService = shiftService;
        }

        #endregion

        /// <summary>
        /// Projects pre-orders in the New state straight into display rows, so accepted and
        /// cancelled ones never appear.
        /// </summary>
        public async Task<List<PreOrderDisplayDto>> GetActivePreOrders()
        {
            // Navigation fields are read only when their foreign key has a value, so a delivery
            // pre-order without a table gets null table and hall titles. PrePaymentsAmount counts
            // only prepayments that are not in either cancelled state.
            return await _dbContext.PreOrders
                .Where(x=> x.State == PreOrderState.New)
                .Select(x=> new PreOrderDisplayDto
                {
                    Comment = x.Comment,
                    CreatedAt = x.CreatedAt,
                    Id = x.Id,
                    OrderType = x.OrderType,
                    ReservedAt = x.ReservedAt,
                    TableModelId = x.TableModelId,
                    TableTitle = (x.TableModelId.HasValue) ? x.TableModel.Title : null,
                    Total = x.Total,
                    CustomerAddress = (x.CustomerAddressId.HasValue)? x.CustomerAddress.Address : null,
                    CustomerPhoneNumber = (x.CustomerId.HasValue )? x.Customer.PhoneNumber : null,
                    HallTitle = (x.TableModelId.HasValue )? x.TableModel.Hall.Title : null,
                    PrePaymentsAmount = x.PrePayments.Where(f=> f.State != PrePaymentState.Cancel && f.State != PrePaymentState.CancelServed).Sum(r=> r.PaymentAmount)
                }).ToListAsync();
        }

        /// <summary>
        /// Builds the full pre-order graph in memory (items and prepayments included), checks that
        /// prepayments do not exceed the computed total, and only then inserts it.
        /// </summary>
        public async Task<Result<PreOrderResponse>> Create(PreOrderRequestDto preOrderRequestDto)
        {
            #region Validate and inits 

            // A missing shift stops creation before anything is read or written, and its error
            // code is passed through unchanged.
            var shiftResult = await _shiftService.GetAppropriateShift(preOrderRequestDto.WorkerId);

            if (!shiftResult.IsSuccess)
            {
                return Result<PreOrderResponse>.CreateFail(shiftResult.ErrorCode);
            }

            // Only IncludeDeliverPrice is read from the first settings row; it decides whether
            // ValidatePreOrder adds the delivery price to the total.
            var setting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            
            // Called before validation, so the customer step runs even when the pre-order is later
            // rejected.
            var customer = await _customerHandleService.HandleCustomer(new CustomerOrderDto
            {

                CustomerAddress = preOrderRequestDto.CustomerAddress,
                CustomerPhoneNumber = preOrderRequestDto.CustomerPhoneNumber,
                DeliveryPrice = preOrderRequestDto.DeliveryPrice
            });
            

            #endregion

            #region Create Pre Order

            // Both the pre-order and its prepayments are stamped with the resolved shift id, which
            // Cancel later uses to choose between Cancel and CancelServed.
            var preOrder = new PreOrder
            {
                CreatedAt = DateTime.Now,
                ReservedAt = preOrderRequestDto.PreOrderedAt,
                State = PreOrderState.New,
                WorkerId = preOrderRequestDto.WorkerId,
                WorkerShiftId = shiftResult.Value.Id,
                TableModelId = preOrderRequestDto.TableId,
                OrderType = preOrderRequestDto.OrderType,
                Comment = preOrderRequestDto.Comment,
                CustomerAddressId = customer.CustomerAddressId,
                CustomerId = customer.CustomerId,
                DeliveryPrice = preOrderRequestDto.DeliveryPrice,
                DiscountAmount = preOrderRequestDto.DiscountAmount,
                DiscountPercent = preOrderRequestDto.DiscountPercent,
                DiscountTotal = preOrderRequestDto.DiscountTotal,
                Total = preOrderRequestDto.Total,
                ServicePercentage = preOrderRequestDto.ServicePercentage,
                DeliveryPriceIncluded = setting.IncludeDeliverPrice,
                PreOrderItems = await CreatePreOrderItems(preOrderRequestDto.PreOrderItems, preOrderRequestDto.WorkerId),
                PrePayments = preOrderRequestDto.PreOrderPayments.Select(x => new PrePayment
                {
                    CreatedAt = DateTime.Now,
                    PaymentAmount = x.Amount,
                    PaymentMethodId = x.PaymentMethodId,
                    WorkerShiftId = shiftResult.Value.Id,
                    WorkerId = preOrderRequestDto.WorkerId
                }).ToList()
            };

            #endregion

            // Validation runs on the unsaved graph; item prices here come from the products, not
            // from the request, while Total and the discount fields are stored exactly as sent.
            var validatePreOrderResult = ValidatePreOrder(preOrder);

            if (!validatePreOrderResult.IsSuccess)
            {
                return Result<PreOrderResponse>.CreateFail(validatePreOrderResult.ErrorCode);
            }
            
            // The pre-order, its items and prepayments are inserted by one SaveChangesAsync inside
            // an explicit transaction.
            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                _dbContext.PreOrders.Add(preOrder);
                await _dbContext.SaveChangesAsync();
                await transaction.CommitAsync();
            }

            // The generated Id is available only after the save above.
            return Result<PreOrderResponse>.CreateSuccess(new PreOrderResponse(preOrder.Id));
        }

        /// <summary>
        /// Prices each requested row from the current product record rather than from the request;
        /// rows are kept one-to-one, so the same product may appear several times.
        /// </summary>
        private async Task<List<PreOrderItem>> CreatePreOrderItems(IEnumerable<PreOrderItemRequestDto> preOrderItemRequestDtos, int workerId)
        {
            List<PreOrderItem> preOrderItems = new List<PreOrderItem>();

            foreach (var item in preOrderItemRequestDtos)
            {
                // FindAsync returns the tracked product if already loaded, otherwise it queries by
                // key.
                var product = await _dbContext.Products.FindAsync(item.ProductId);
                
                // Total is product price times count, e.g. price 12.50 and count 3 gives 37.50.
                var newItem = new PreOrderItem
                {
                    ProductId = product.Id,
                    UseInServicePercentage = product.UseInServicePercentage,
                    CreatedAt = DateTime.Now,
                    GroupNumber = item.GroupNumber,
                    Count = item.Count,
                    Price = product.Price,
                    Total = product.Price * item.Count,
                    WorkerId = workerId,
                    Comment = item.Comment
                };
                preOrderItems.Add(newItem);
            }

            return preOrderItems;
        }

        /// <summary>
        /// Returns null when no pre-order has this id; unlike GetActivePreOrders it returns a
        /// pre-order in any state.
        /// </summary>
        public async Task<PreOrderGetDto> GetPreOrder(int preOrderId)
        {
            // The filter on Id is applied after the projection and EF Core translates it back onto
            // the projected key, so a single row is fetched with its items, products and payment
            // methods in one query.
            var preOrder = await _dbContext.PreOrders.Select(x => new PreOrderGetDto
            {
                Comment = x.Comment,
                CreatedAt = x.CreatedAt,
                CustomerAddress = (x.CustomerAddressId.HasValue)? x.CustomerAddress.Address : null,
                CustomerPhoneNumber = (x.CustomerId.HasValue )? x.Customer.PhoneNumber : null,
                DeliveryPrice = x.DeliveryPrice,
                DeliveryPriceIncluded = x.DeliveryPriceIncluded,
                DiscountAmount = x.DiscountAmount,
                DiscountPercent = x.DiscountPercent,
                DiscountTotal = x.DiscountTotal,
                Hall = (x.TableModelId.HasValue) ? new HallDisplayDto { Id = x.TableModel.Hall.Id, Percent = x.TableModel.Hall.Percent, Title = x.TableModel.Hall.Title} : null,
                TableModelId = x.TableModelId,
                Id = x.Id,
                OrderType = x.OrderType,
                ReservedAt = x.ReservedAt,
                ServicePercentage = x.ServicePercentage,
                TableTitle = (x.TableModelId.HasValue) ? x.TableModel.Title : null,
                Total = x.Total,
                PreOrderItems = x.PreOrderItems.Select(t=> new PreOrderItemGetDto
                {
                    Total = t.Total,
                    Count = t.Count,
                    CreatedAt = t.CreatedAt,
                    GroupNumber = t.GroupNumber,
                    Id = t.Id,
                    Price = t.Price,
                    ProductId = t.ProductId,
                    Comment  = t.Comment,
                    Product = new ProductItemDto
                    {
                        Id = t.Product.Id,
                        Price = t.Product.Price,
                        Title = t.Product.Title,
                        UseInServicePercentage = t.Product.UseInServicePercentage,
                        UseLabel = t.Product.UseLabel
                    },
                    UseInServicePercentage = t.UseInServicePercentage
                }).ToList(),
                PrePayments = x.PrePayments.Where(f=> f.State != PrePaymentState.Cancel && f.State != PrePaymentState.CancelServed).Select(t=> new PreOrderPrePaymentGetDto(
                    t.Id,
                    t.PaymentAmount,
                    t.PaymentMethodId,
                    t.PaymentMethod.Title,
                    t.CreatedAt,
                    t.PreOrderId,
                    t.PaymentMethod.Type,
                    t.PaymentMethod.GuidId
                )).ToList()
            }).FirstOrDefaultAsync(x => x.Id == preOrderId);
            
            // Null when nothing matched.
            return preOrder;
        }
        
        /// <summary>
        /// Recomputes the order total from item prices and the percentages, ignoring the stored
        /// Total, and fails only when the prepayments add up to more than that total.
        /// </summary>
        private Result ValidatePreOrder(PreOrder preOrder)
        {
            // Items are split by UseInServicePercentage because the service percentage applies
            // only to the first group.
            decimal inServicePercentOrderTotalSum = 0;
            decimal noServicePercentOrderTotalSum = 0;
            
            foreach (var item in preOrder.PreOrderItems)
            {
                // Price times count, recomputed rather than read from item.Total.
                var itemTotalCount = item.Price * item.Count;

                if (item.UseInServicePercentage)
                {
                    inServicePercentOrderTotalSum += itemTotalCount;
                }
                else
                {
                    noServicePercentOrderTotalSum  += itemTotalCount;
                }
            }

            // Percentage value, e.g. 10 means ten percent.
            var serviceTotal = inServicePercentOrderTotalSum * preOrder.ServicePercentage / 100;

            var deliverPrice = preOrder.DeliveryPrice;

            // Worked case: service items 2 x 10 = 20, other items 2 x 5 = 10, service 10 gives 2,
            // so orderTotal = 32.
            decimal orderTotal = inServicePercentOrderTotalSum + noServicePercentOrderTotalSum + serviceTotal;

            decimal discount = 0;
            
            // A zero discount percent leaves discount at 0; DiscountAmount and DiscountTotal are
            // not used here.
            if (preOrder.DiscountPercent != decimal.Zero)
            {
                // Taken before delivery is added, so delivery is never discounted: 10 percent of
                // 32 is 3.2.
                discount = (orderTotal * preOrder.DiscountPercent) / 100;
            }

            // Delivery counts only when the pre-order has DeliveryPriceIncluded; continuing the
            // case, 32 + 5 = 37.
            if (preOrder.DeliveryPriceIncluded)
            {
                orderTotal += deliverPrice;
            }

            // 37 - 3.2 = 33.8.
            orderTotal -= discount;

            // Every prepayment in the list is summed regardless of state, so callers pass only the
            // active ones.
            var sumPrePayments = preOrder.PrePayments.Sum(x => x.PaymentAmount);

            // Strictly greater: prepayments equal to 33.8 pass, 40 fails with
            // PrepaymentsGraterThanOrderTotal.
            if (sumPrePayments > orderTotal)
            {
                return Result.CreateFail(Constants.PrepaymentsGraterThanOrderTotal);
            }
            
            return Result.Success;
        }
        
        /// <summary>
        /// Marks a pre-order cancelled and cancels the listed prepayments; prepayments not listed
        /// keep their state.
        /// </summary>
        public async Task<Result> Cancel(CancelPreOrderRequest cancelPreOrderRequest)
        {
            // The shift result is returned as the method's result when it fails; on success its id
            // is stamped on each cancelled prepayment.
            var appropriateShiftResult = await _shiftService.GetAppropriateShift(cancelPreOrderRequest.WorkerId);

            if (!appropriateShiftResult.IsSuccess)
            {
                return appropriateShiftResult;
            }
            
            // PrePayments are included so the ids in the request can be matched in memory.
            var preOrder = await _dbContext.PreOrders.Include(x=> x.PrePayments).FirstOrDefaultAsync(x => x.Id == cancelPreOrderRequest.Id);

            if (preOrder == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            // A second cancel is rejected, so cancel stamps are not overwritten.
            if (preOrder.State == PreOrderState.Canceled)
            {
                return Result.CreateFail(Constants.EntityCanceled);
            }

            // The loop runs only when both the pre-order and the request have prepayments.
            if (preOrder.PrePayments.Any() &&
                cancelPreOrderRequest.ReturnedPrePaymentsListId.Any())
            {
                // Each id is looked up among this pre-order's prepayments only.
                foreach (var id in cancelPreOrderRequest.ReturnedPrePaymentsListId)
                {
                    // The shift that took the payment, not the current shift, decides the new
                    // state.
                    var prePayment = preOrder.PrePayments.FirstOrDefault(t => t.Id == id);

                    var prePaymentWorkerShift = await _dbContext.WorkerShifts.FindAsync(prePayment.WorkerShiftId);

                    prePayment.CanceledWorkerId = cancelPreOrderRequest.WorkerId;
                    prePayment.CanceledWorkerShiftId = appropriateShiftResult.Value.Id;
                    prePayment.CanceledAt = DateTime.Now;

                    // If that shift is already closed the payment is marked CancelServed,
                    // otherwise Cancel; both states are left out of totals by the readers in this
                    // class.
                    if (prePaymentWorkerShift.IsClosed)
                    {
                        prePayment.State = PrePaymentState.CancelServed;
                    }
                    else
                    {
                        prePayment.State = PrePaymentState.Cancel;
                    }
                }
            }

            // The state change, canceled worker and prepayment changes are all written by the
            // single save below.
            preOrder.State = PreOrderState.Canceled;
            preOrder.CanceledWorkerId = cancelPreOrderRequest.WorkerId;
            
            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }
        
        /// <summary>
        /// Edits a pre-order in place: scalar fields, then items merged by product, then prepayment
        /// removals and additions, then validation; nothing is written unless every step succeeds,
        /// because the only save is at the end.
        /// </summary>
        public async Task<Result<PreOrderResponse>> Update(PreOrderRequestDto preOrderRequestDto)
        {
            // FindAsync loads only the pre-order row; items and prepayments are loaded by the
            // helpers.
            var preOrder = await _dbContext.PreOrders.FindAsync(preOrderRequestDto.Id);

            if (preOrder == null)
            {
                return Result<PreOrderResponse>.CreateFail(Constants.EntityNotFound);
            }

            // Customer resolution happens before any other change, as in Create.
            var customer = await _customerHandleService.HandleCustomer(new CustomerOrderDto
            {
                CustomerAddress = preOrderRequestDto.CustomerAddress,
                CustomerPhoneNumber = preOrderRequestDto.CustomerPhoneNumber,
                DeliveryPrice = preOrderRequestDto.DeliveryPrice
            });
            
            preOrder.Comment = preOrderRequestDto.Comment;
            preOrder.ReservedAt = preOrderRequestDto.PreOrderedAt;
            preOrder.Total = preOrderRequestDto.Total;
            preOrder.DiscountAmount = preOrderRequestDto.DiscountAmount;
            preOrder.DiscountPercent = preOrderRequestDto.DiscountPercent;
            preOrder.DiscountTotal = preOrderRequestDto.DiscountTotal;
            preOrder.DeliveryPrice = preOrderRequestDto.DeliveryPrice;
            preOrder.ServicePercentage = preOrderRequestDto.ServicePercentage;
            preOrder.OrderType = preOrderRequestDto.OrderType;
            preOrder.CustomerAddressId = customer.CustomerAddressId;
            preOrder.CustomerId = customer.CustomerId;
            preOrder.TableModelId = preOrderRequestDto.TableId;
            
            // Stages item inserts, updates and deletes on the context without saving.
            await HandlePreOrderItemWhenUpdate(preOrderRequestDto, preOrderRequestDto.WorkerId);
            // Also resolves the worker's shift; a failure returns before the save, so the staged
            // changes are not written by this call.
            var result = await HandlePreOrderPaymentWhenUpdate(preOrderRequestDto);

            if (!result.IsSuccess)
            {
                return Result<PreOrderResponse>.CreateFail(result.ErrorCode);
            }

            // Validation uses a throwaway PreOrder: items are re-priced from the request rows, and
            // prepayments come from the context's Local cache, which holds the rows loaded by the
            // prepayment helper plus those it added, so cancelled ones are filtered out by state.
            var validatePreOrderResult = ValidatePreOrder(new PreOrder
            {
                ServicePercentage = preOrder.ServicePercentage,
                DiscountPercent = preOrder.DiscountPercent,
                DeliveryPrice = preOrder.DeliveryPrice,
                DeliveryPriceIncluded = preOrder.DeliveryPriceIncluded,
                PreOrderItems = await CreatePreOrderItems(preOrderRequestDto.PreOrderItems, preOrderRequestDto.WorkerId),
                PrePayments = _dbContext.PrePayments.Local
                    .Where(t => t.PreOrderId == preOrderRequestDto.Id && t.State != PrePaymentState.Cancel && t.State != PrePaymentState.CancelServed)
                    .ToList()
            });

            if (!validatePreOrderResult.IsSuccess)
            {
                return Result<PreOrderResponse>.CreateFail(validatePreOrderResult.ErrorCode);
            }

            // Writes the pre-order fields, item changes and prepayment changes together.
            await _dbContext.SaveChangesAsync();
            
            return Result<PreOrderResponse>.CreateSuccess(new PreOrderResponse(preOrder.Id));
        }
        
        
        
        /// <summary>
        /// Converts a pre-order into a billed Order and returns the response a client needs to
        /// display it; workerId may be null, in which case the pre-order's own worker is used.
        /// </summary>
        public async Task<Result<IOrderResponse>> AcceptPreOrder(int preOrderId, int? workerId)
        {
            // Customer is included for the phone number used by item handling and the response;
            // PreOrderItems feed the new order items.
            var preOrder = await _dbContext.PreOrders
                
                .Include(t=> t.Customer)
                .Include(t=> t.CustomerAddress)
                .Include(t=> t.TableModel)
                .Include(t=> t.PreOrderItems)
                .FirstOrDefaultAsync(t => t.Id == preOrderId);

            if (preOrder == null)
            {
                return Result<IOrderResponse>.CreateFail(Constants.EntityNotFound);
            }
            
            // An OrderId means the pre-order was already converted.
            if (preOrder.OrderId != null)
            {
                return Result<IOrderResponse>.CreateFail(Constants.PreOrderAlreadyAccepted);
            }

            if (preOrder.State == PreOrderState.Canceled)
            {
                return Result<IOrderResponse>.CreateFail(Constants.EntityCanceled);
            }

            // When both the argument and the stored worker are null, workerId stays null and the
            // waiter name below remains "Server".
            workerId ??= preOrder.WorkerId;
            
            // Totals, discount and delivery values are copied as stored rather than recomputed;
            // ItemTotal is the sum of the stored item totals.
            var order = new Order
            {

                TableModelId = preOrder.TableModelId,
                WorkerCreateId = workerId,
                DiscountPercent = preOrder.DiscountPercent,
                ItemTotal = preOrder.PreOrderItems.Sum(t=> t.Total),
                OrderType = preOrder.OrderType,
                CompId = "server",
                ServicePercentage = preOrder.ServicePercentage,
                Total = preOrder.Total,
                TotalDiscount = preOrder.DiscountTotal,
                DeliverPrice = preOrder.DeliveryPrice,
                Created = DateTime.Now,
                DeliveryPriceIncluded = preOrder.DeliveryPriceIncluded,
                DiscountAmount = preOrder.DiscountAmount,
                OrderStatus = OrderStatus.Billed,
                OrderPayments = new List<OrderPayment>(),
                CustomerAddressId = preOrder.CustomerAddressId,
                CustomerId = preOrder.CustomerId,
                WaiterId = workerId,
            };
            
            // The number depends on the order type, so it is taken after OrderType is set.
            order.OrderNumber = await _orderNumberProvider.GetOrderNumber(order.OrderType);
            
            
            // Only hall orders look at the table; TableModelId is dereferenced here, so a hall
            // pre-order needs a table.
            if (order.OrderType == OrderType.Hall)
            {
                // Reads only the deleted flags of the table and its hall.
                var getTableInfo = await _dbContext.Tables
                    .Select(t => new
                    {
                        t.Id,
                        t.IsDeleted,
                        HallDeleted = t.Hall.IsDeleted
                    }).FirstOrDefaultAsync(t => t.Id == order.TableModelId.Value);

                var tableOrder = await _tableOrderService.GetTableOrder(order.TableModelId.Value);
                // A merged table, a deleted table or a deleted hall all leave the order waiting
                // for an empty table instead of attaching it anywhere.
                if (tableOrder.IsUnioned || getTableInfo.IsDeleted || getTableInfo.HallDeleted)
                {
                    order.AwaitingEmptyTable = true;
                }
                else
                {
                    // Otherwise the order becomes a child of the table's current order, e.g. an
                    // open order 42 gives ParentOrderId 42, while no order or an OrderId of 0
                    // gives null.
                    order.ParentOrderId = (tableOrder.HasOrder && tableOrder.OrderId > 0)
                        ? (int?) tableOrder.OrderId
                        : null;
                }
            }

            // Items are built before the insert so they are saved with the order.
            order.OrderItems = await HandleOrderItems(preOrder.PreOrderItems, preOrder.OrderType, preOrder.Customer?.PhoneNumber);
            
            _dbContext.Orders.Add(order);

            // This first save gives the order its generated Id.
            await _dbContext.SaveChangesAsync();
            
            // The pre-order is linked to the now-known order id and marked Accepted in a second
            // save.
            preOrder.State = PreOrderState.Accepted;
            preOrder.OrderId = order.Id;

            await _dbContext.SaveChangesAsync();

            // Default name when no worker id is available.
            var waiterName = "Server";

            if (workerId.HasValue)
            {
                var worker = await _dbContext.Workers.FindAsync(workerId);
                waiterName = worker.Name;
            }

            // Needs order.OrderItems after saving so the item ids are filled in.
            var items = await MapOrderItems(order.OrderItems, preOrder.PreOrderItems);
            
            // Table and hall titles are looked up only for hall orders; other types leave both
            // null in the response.
            var tableInfo = order.OrderType == OrderType.Hall
                ? await _dbContext.Tables
                    .Select(t => new
                    {
                        t.Title,
                        t.Id,
                        HallTitle = t.Hall.Title,
                    }).FirstOrDefaultAsync(t => t.Id == order.TableModelId)
                : null;

            // Payment and prepayment lists are returned empty and one field is always false, since
            // the new order has no payments yet.
            var result = new OrderResponse(
                 order.Id,
                 order.TableModelId,
                 order.WorkerCreateId,
                 order.CustomerId,
                 preOrder.Customer?.PhoneNumber, 
                 order.Total,
                 order.ItemTotal,
                 order.TotalDiscount,
                 order.DeliverPrice,
                 order.ServicePercentage,
                 order.Created,
                 order.Closed,
                 order.OrderType,
                 order.OrderNumber,
                 waiterName,
                 tableInfo?.Title,
                 tableInfo?.HallTitle,
                 null,
                 order.ToTheDoor,
                 false,
                 order.HasService,
                 order.LastAppliedVersion,
                 items, 
                 Enumerable.Empty<IPaymentData>(),
                 Enumerable.Empty<PreOrderPrePaymentGetDto>()
             );
            
            return Result<IOrderResponse>.CreateSuccess(result);
        }

        /// <summary>
        /// Builds display items from the saved order items, adding each product's title, print
        /// setting and a comment taken from the pre-order items.
        /// </summary>
        private async Task<IEnumerable<IAmOrderItem>> MapOrderItems(IEnumerable<OrderItem> orderItems, IEnumerable<PreOrderItem> preOrderItems) 
        {
            List<IAmOrderItem> items = new List<IAmOrderItem>();

            foreach (var item in orderItems)
            {
                var product = await _dbContext.Products.FindAsync(item.ProductId);

                // Comments are matched by product id, so when several pre-order items share a
                // product the first one's comment is used for all of them.
                var comment = preOrderItems.FirstOrDefault(t => t.ProductId == item.ProductId)?.Comment;
                
                // The conversion itself is done by the FromOrderItem extension.
                var mappedItem = DbContextExtensions.FromOrderItem(item, product.Title, product.PrintProductPropertyItem, comment);
                items.Add(mappedItem);
            }

            return items;
        }

        /// <summary>
        /// Copies each pre-order item into a new order item with the same price, total, group and
        /// worker.
        /// </summary>
        private async Task<List<OrderItem>> HandleOrderItems(IEnumerable<PreOrderItem> preOrderItems, OrderType orderType, string phoneNumber)
        {
            
            List<OrderItem> orderItems = new List<OrderItem>();
            
            foreach (var preOrderItem in preOrderItems)
            {
                // Every item gets GuestIdentity 1.
                var newItem = new OrderItem
                {
                    ProductId = preOrderItem.ProductId,
                    Created = DateTime.Now,
                    Count = preOrderItem.Count,
                    GroupNumber = preOrderItem.GroupNumber,
                    Price = preOrderItem.Price,
                    Total = preOrderItem.Total,
                    UseInServicePercentage = preOrderItem.UseInServicePercentage,
                    WorkerId = preOrderItem.WorkerId,
                    GuestIdentity = 1
                };
                
                // The context extension updates the new item according to the order type and the
                // customer's phone number; it runs before the item is added to the order.
                await _dbContext.HandleOrderItemWorkerPercent(newItem, orderType, phoneNumber);
                
                orderItems.Add(newItem);
            }

            return orderItems;

        }

        #region Update

        
        /// <summary>
        /// Merges the requested items into the stored ones by product id: matching rows are
        /// updated, new products are added, and stored rows whose product is no longer requested
        /// are deleted.
        /// </summary>
        private async Task HandlePreOrderItemWhenUpdate(PreOrderRequestDto preOrderRequestDto, int workerId)
        {
            // All current rows for the pre-order; after the loop this list holds only the rows to
            // delete.
            var allItems = await _dbContext.PreOrderItems
                .Where(f => f.PreOrderId == preOrderRequestDto.Id)
                .ToListAsync();

            // Rows for the same product are merged, e.g. two rows of product 7 with counts 1 and 2
            // become one item with count 3.
            foreach (var grouped in preOrderRequestDto.PreOrderItems.GroupBy(t => t.ProductId))
            {
                var product = await _dbContext.Products.FindAsync(grouped.Key);
                // The first non-blank comment in the group wins; if all are blank the comment
                // becomes null, clearing an existing one.
                var comment = grouped.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t.Comment))?.Comment;
                var count = grouped.Sum(t => t.Count);

                // Only the first stored row per product is matched, and added items always get
                // GroupNumber 1, so group numbers sent in the request are not kept.
                var current = allItems.FirstOrDefault(f => f.ProductId == grouped.Key);
                
                // create new
                if (current == null)
                {
                    var newItem = new PreOrderItem
                    {
                        GroupNumber = 1,
                        Count = count,
                        CreatedAt = DateTime.Now,
                        ProductId = product.Id,
                        Price = product.Price,
                        Total = product.Price * count,
                        UseInServicePercentage =  product.UseInServicePercentage,
                        PreOrderId = preOrderRequestDto.Id,
                        WorkerId = workerId,
                        Comment = comment
                    };
                    
                    _dbContext.Add(newItem);
                }
                else
                {
                    // Total is recomputed from the product's current price.
                    current.Comment = comment;
                    current.Count = count;
                    current.Total = product.Price * count;

                    // Removing it here keeps matched rows out of the deletion pass below.
                    allItems.Remove(current);
                }
            }

            // Anything still listed had no matching product in the request.
            foreach (var item in allItems)
            {
                _dbContext.PreOrderItems.Remove(item);
            }
        }

        /// <summary>
        /// Cancels the prepayments listed for removal and adds new ones, all stamped with the
        /// worker's current shift; the returned list holds only the added prepayments.
        /// </summary>
        private async Task<Result<IEnumerable<PrePayment>>> HandlePreOrderPaymentWhenUpdate(PreOrderRequestDto preOrderRequestDto)
        {
            // Returns its error code and message as this method's failure, before any prepayment
            // is touched.
            var appropriateShift = await _shiftService.GetAppropriateShift(preOrderRequestDto.WorkerId);

            if (!appropriateShift.IsSuccess)
            {
                return Result<IEnumerable<PrePayment>>.CreateFail(appropriateShift.ErrorCode, appropriateShift.Message);
            }
            
            // Loads every prepayment of the pre-order, which also puts them in the Local cache
            // that Update validates against.
            var prePayments = await _dbContext.PrePayments.Where(t => t.PreOrderId == preOrderRequestDto.Id).ToListAsync();
            // One timestamp is shared by all removals in this call.
            var dateTime = DateTime.Now;
            
            // Removal is a soft cancel; the rows stay in the table.
            foreach (var id in preOrderRequestDto.RemovedPrePaymentsListId)
            {
                var prePayment = prePayments.FirstOrDefault(t => t.Id == id);

                var prePaymentWorkerShift = await _dbContext.WorkerShifts.FindAsync(prePayment.WorkerShiftId);
                
                prePayment.CanceledWorkerId = preOrderRequestDto.WorkerId;
                prePayment.CanceledWorkerShiftId = appropriateShift.Value.Id;
                prePayment.CanceledAt = dateTime;
                
                // As in Cancel, a closed original shift gives CancelServed, otherwise Cancel.
                if (prePaymentWorkerShift.IsClosed)
                {
                    prePayment.State = PrePaymentState.CancelServed;
                }
                else
                {
                    prePayment.State = PrePaymentState.Cancel;
                }
                
            }

            // Collects only the rows created in this call.
            var newItems = new List<PrePayment>();

            foreach (var item in preOrderRequestDto.PreOrderPayments)
            {
                // An Id of 0 marks a new payment; entries with an id are existing payments and are
                // left unchanged, so amounts of existing prepayments cannot be edited here.
                if (item.Id == 0)
                {
                    var newItem = new PrePayment
                    {
                        CreatedAt = DateTime.Now,
                        PaymentMethodId = item.PaymentMethodId,
                        PreOrderId = preOrderRequestDto.Id,
                        PaymentAmount = item.Amount,
                        WorkerShiftId = appropriateShift.Value.Id,
                        WorkerId = preOrderRequestDto.WorkerId
                    };
                    _dbContext.PrePayments.Add(newItem);
                    newItems.Add(newItem);
                }
            }

            // Always successful once the shift was resolved; the new rows are staged and saved by
            // the caller.
            return Result<IEnumerable<PrePayment>>.CreateSuccess(newItems);
        }

        #endregion
    }
}
