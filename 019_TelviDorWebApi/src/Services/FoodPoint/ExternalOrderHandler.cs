/*
 * Imports orders that arrive from an external synchronization source, updates them when a new
 * version arrives, and cancels them. CreateOrder and UpdateOrder each open a database transaction
 * and run an inner handler. That handler first loads any unknown products from the menu API, then
 * builds an Order entity from the incoming DTO (customer, table, totals, items, payments,
 * comment). It saves the order, reserves stock, prints kitchen tickets and sends notifications.
 * The transaction commits only when the inner result succeeds, and only then is the order recorded
 * in the waiting-order store with its sync version. All steps share the one injected DbContext, so
 * every SaveChangesAsync inside a handler runs within that handler's open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Models.Request;
using TelviDor.WebApi.Stores;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Telvidor.Printing.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using SynchronizationOrderItemDto = Telvidor.Application.Contract.Models.SynchronizationOrderItemDto;

namespace TelviDor.WebApi.Services.FoodPoint
{
    /// <summary>
    /// Sync orders are matched to local orders only through Order.OnlineOrderId, which holds the
    /// DTO's Id. Each public method looks the order up by that value before doing anything else.
    /// </summary>
    public class ExternalOrderHandler : IExternalOrderHandler
    {
        /// <summary>
        /// Shared by every step. Saves made by HandleCustomer, HandleOrderInner and
        /// HandleUpdatingOrderInner all run inside the transaction opened by CreateOrder or
        /// UpdateOrder.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Gets an entry after each committed create or update and after each successful cancel. A
        /// create request for an order that already exists also adds an entry.
        /// </summary>
        private readonly ExternalWaitingOrderStore _externalWaitingOrderStore;
        private readonly IPaymentTransactionService _paymentTransactionService;
        private readonly IApplicationStateProvider _stateProvider;
        private readonly IStockService _stockService;
        private readonly IOrderCompleteManager _orderCompleteManager;
        private readonly IWarehouseStockService _warehouseStockService;
        /// <summary>
        /// Used only by ValidateProducts, to fetch menu data for product ids that have no local
        /// product with a matching ArticulId.
        /// </summary>
        private readonly TelviDor.Synchronization.Api.Contracts.ISynchronizationApiClient _menuApiService;
        private readonly IWebEvnovikMenuService _webEvnovikMenuService;
        private readonly ILogger<ExternalOrderHandler> _logger;
        private readonly ITableOrderService _tableOrderService;
        private readonly IOrderNumberProvider _orderNumberProviderService;
        private readonly IKitchenPrintService _kitchenPrintService;
        private readonly INotificationManager _notificationManager;

        public ExternalOrderHandler(TelviDorDbContext dbContext,
            ILogger<ExternalOrderHandler> logger,
            ExternalWaitingOrderStore externalWaitingOrderStore,
            IPaymentTransactionService paymentTransactionService,
            IApplicationStateProvider stateProvider,
            IStockService stockService,
            IOrderCompleteManager orderCompleteManager,
            IWarehouseStockService warehouseStockService,
            TelviDor.Synchronization.Api.Contracts.ISynchronizationApiClient menuApiService,
            IWebEvnovikMenuService webEvnovikMenuService,
            ITableOrderService tableOrderService,
            IOrderNumberProvider orderNumberProviderService,
            IKitchenPrintService kitchenPrintService,
            INotificationManager notificationManager)
        {
            _dbContext = dbContext;
            _externalWaitingOrderStore = externalWaitingOrderStore;
            _paymentTransactionService = paymentTransactionService;
            _stateProvider = stateProvider;
            _stockService = stockService;
            _orderCompleteManager = orderCompleteManager;
            _warehouseStockService = warehouseStockService;
            _menuApiService = menuApiService;
            _webEvnovikMenuService = webEvnovikMenuService;
            _logger = logger;
            _tableOrderService = tableOrderService;
            _orderNumberProviderService = orderNumberProviderService;
            _kitchenPrintService = kitchenPrintService;
            _notificationManager = notificationManager;
        }

        /// <summary>
        /// Returns a failed result for an OnlineOrderId that is already stored. Otherwise it runs
        /// HandleOrderInner inside a transaction and commits only when that result succeeds. The
        /// duplicate check runs before the transaction is opened.
        /// </summary>
        public async Task<Result<ExternalOrderDto>> CreateOrder(SynchronizationOrderDto synchronizationOrder)
        {
            var order = await _dbContext.Orders.FirstOrDefaultAsync(t => t.OnlineOrderId == synchronizationOrder.Id) ;
            if (order != null)
            {
                // A repeated create still puts the existing local order id and number into the
                // store as ExternalCreated, even though the method then reports failure.
                _externalWaitingOrderStore.AddOrder(order.Id, synchronizationOrder.Id, order.OrderNumber,EOrderType.ExternalCreated,true,0,"",synchronizationOrder.Version);
                _logger.LogError("Order with id {OnlineOrderId} already exist", synchronizationOrder.Id);
                return Result<ExternalOrderDto>.CreateFail();
            }
            // The rollback covers only database work. Kitchen printing and notifications are
            // issued inside HandleOrderInner before the commit, and they run before this method
            // knows whether the commit happens.
            using var transaction = await _dbContext.Database.BeginTransactionAsync();
            try
            {
                var result = await HandleOrderInner(synchronizationOrder);
                if (result.IsSuccess)
                {
                    // Payment transactions are created only for closed orders, and this call runs
                    // before CommitAsync while the transaction is still open.
                    if (result.Value.IsClosed)
                    {
                        await _paymentTransactionService.CreateOrderPaymentTransactionsAsync(result.Value.Id);
                    }
                    await transaction.CommitAsync();
                    // Added after the commit, so only orders whose transaction committed get an
                    // ExternalCreated entry here.
                    _externalWaitingOrderStore.AddOrder(result.Value.Id, synchronizationOrder.Id, result.Value.OrderNumber,EOrderType.ExternalCreated,true,0,"",synchronizationOrder.Version);
                    _logger.LogInformation("Synchronization order with id {ArticulId} handled", synchronizationOrder.Id);
                }
                else
                {
                    _logger.LogError(result.Message);
                    await transaction.RollbackAsync();
                }

                return result;
            }
            catch (Exception e)
            {
                // Any exception rolls back and turns into a generic failure. This includes the
                // ArgumentException that BuildOrder throws for an unknown table sync id and errors
                // from the stock or notification calls.
                await transaction.RollbackAsync();
                _logger.LogError(e, "Ошибка при создании external order");
                return Result<ExternalOrderDto>.CreateFail("Ошибка при создании заказа");
            }
        }

        /// <summary>
        /// The steps run in a fixed order: load products, build, reserve stock, save, write stock
        /// outcome, print, then notify. Reservation and outcome need the built items, and the
        /// outcome and every later step need the Id assigned by SaveChangesAsync.
        /// </summary>
        private async Task<Result<ExternalOrderDto>> HandleOrderInner(SynchronizationOrderDto synchronizationOrder)
        {
            // Never fails by itself. If a product still cannot be found after this call,
            // PrepareOrderItems inside BuildOrder returns the failure.
            await ValidateProducts(synchronizationOrder);
            var orderResult = await BuildOrder(synchronizationOrder);
            if (!orderResult.IsSuccess)
                return Result<ExternalOrderDto>.CreateFail(orderResult.Message);

            var order = orderResult.Value;
            // On create, every item is passed as an addition and nothing as a removal.
            await _warehouseStockService.ReserveProductsAsync(
                order.OrderItems.Select(t => new StockModel(t)),
                Enumerable.Empty<StockModel>(), true);
            _dbContext.Orders.Add(order);
            // Assigns order.Id, which the outcome, the kitchen data and all notifications below
            // depend on.
            await _dbContext.SaveChangesAsync();
            if (order.IsClosed())
            {
                // Runs after the save because the stock outcome is looked up by the new order id.
                await _stockService.MakeOutcomeByOrderId(order.Id);
            }


            // Mixes saved entity values with raw sync data. Address and phone come from the DTO
            // through null-propagation, and YandexDetail exists only when ExtraInfo was sent.
            var externalOrderDto = new ExternalOrderDto()
            {
                CustomerAddress = synchronizationOrder.DeliveryInfo?.Address,
                Id = order.Id,
                CustomerPhoneNumber = synchronizationOrder.CustomerInfo?.PhoneNumber,
                Total = order.Total,
                OrderType = order.OrderType,
                Status = order.OrderStatus,
                CreatedAt = order.Created,
                OrderNumber = order.OrderNumber,
                DeliveryPrice = order.DeliverPrice,
                ExternalOrderType = orderResult.Value.ExternalOrder,
                ExternalName = synchronizationOrder.ExternalName,
                PaymentStatus = order.ExternalPaymentStatus,
                ExternalOrderId = order.ExternalOrderId,
                IsClosed = order.IsClosed(),
                YandexDetail = synchronizationOrder.ExtraInfo == null
                    ? null
                    : new ExternalYandexDetailDto
                    {
                        EatsId = synchronizationOrder.EatsId,
                        PickupCode = synchronizationOrder.ExtraInfo.PickupCode,
                        ClientArrivementDate = synchronizationOrder.ExtraInfo.ClientArrivementDate,
                        CourierArrivementDate = synchronizationOrder.ExtraInfo.CourierArrivementDate,
                        DeliveryDate = synchronizationOrder.ExtraInfo.DeliveryDate,
                        Discriminator = synchronizationOrder.ExtraInfo.Discriminator,
                    }
            };
            // Kitchen data is read back from the database for the saved order and reused both for
            // the printout and for the notification container.
            var kitchenData = await _dbContext.FromOrderEntity(order);
            await PrintKitchenPosition(kitchenData);
            var itemContainer = OrderItemContainer.Create(kitchenData.OrderItems);
            await HandleNotification(order, itemContainer, order.Created, null, order.Comment);
            // For AtTheInstitution orders BuildOrder has already set TableModelId, so the
            // null-forgiving Value reads below rely on that.
            if (externalOrderDto.OrderType == OrderType.AtTheInstitution)
            {
                // AwaitingEmptyTable is set by BuildOrder when the table is unioned, deleted or in
                // a deleted hall. Such orders produce an awaiting-table notification instead of a
                // table reload.
                if (order.AwaitingEmptyTable)
                {
                    // BuildOrder found this table by SyncId earlier in the same call. Here it is
                    // looked up again by local Id only to get hall and table titles.
                    var table = await _dbContext.Tables.Select(t=>new
                        {
                            t.Id,
                            t.IsDeleted,
                            HallDeleted = t.Hall.IsDeleted,
                            HallTitle = t.Hall.Title,
                            TableTitle = t.Title

                        })
                        .FirstOrDefaultAsync(t => t.Id == order.TableModelId);
                    await _notificationManager.NewAwaitingTableOrder(new AwatingTableDto
                    {
                        CreatedAt = order.Created,
                        ExternalName = string.IsNullOrWhiteSpace(order.ExternalName)
                            ? order.ExternalOrder.ToString()
                            : order.ExternalName,
                        IsTableDeleted = table.IsDeleted || table.HallDeleted,
                        Hall = table.HallTitle,
                        OrderId = order.Id,
                        TableId = order.TableModelId!.Value,
                        Table = table.TableTitle,
                        Total = order.Total
                    });
                }
                else
                {
                    await _notificationManager.ReloadTable(order.TableModelId!.Value);
                }
            }

            // BuildOrder sets ExternalPaymentStatus only to WaitingCheckout or Success, so for
            // newly created orders this branch is always taken.
            if (order.ExternalPaymentStatus == ExternalPaymentStatus.Success ||
                order.ExternalPaymentStatus == ExternalPaymentStatus.WaitingCheckout)
            {
                await _notificationManager.NotifyNewExternalOrder(externalOrderDto);
                await _notificationManager.PrintOrderExternalGroup(externalOrderDto.Id);
            }
         

            return Result<ExternalOrderDto>.CreateSuccess(externalOrderDto);
        }

        /// <summary>
        /// Builds an unsaved Order from the sync DTO and fails on the first unknown product or
        /// payment method. Totals come from the DTO prices, not from local product prices. Example:
        /// items 2×150 and 1×100 give ItemTotal 400; if 300 of that is marked for the service
        /// charge at 10%, the charge is 30; with delivery 50, Total is 400+30+50 = 480.
        /// </summary>
        private async Task<Result<Order>> BuildOrder(SynchronizationOrderDto synchronizationOrderDto)
        {
            // May insert and save a new customer and address right away, inside the caller's
            // transaction.
            var customerBuildResult  = await HandleCustomer(synchronizationOrderDto);
            var orderItemsSum = synchronizationOrderDto.Items.Sum(t => t.Quantity * t.Price);
            // Local time. The same value stamps the order, its items and its admin comment.
            var createdAt = DateTime.Now;
            var order = new Order
            {
                OrderType = synchronizationOrderDto.OrderType,
                OnlineOrderId = synchronizationOrderDto.Id,
                Comment = synchronizationOrderDto.Comment,
                Created = createdAt,
                QuavonoOrder = synchronizationOrderDto.QuavonoDto == null
                    ? null
                    : new QuavonoOrder()
                    {
                        EvnovikOrderId = synchronizationOrderDto.QuavonoDto!.EvnovikOrderId,
                        QuavonoOrderId = synchronizationOrderDto.QuavonoDto!.QuavonoOrderId,
                        CheckoutUrl = synchronizationOrderDto.QuavonoDto!.CheckoutUrl,
                        Transaction = synchronizationOrderDto.QuavonoDto!.Transaction,
                        Handled = true,
                    },
                ExternalPaymentStatus = synchronizationOrderDto.QuavonoDto!=null ? ExternalPaymentStatus.WaitingCheckout: ExternalPaymentStatus.Success, 
                ExternalOrder = ExternalOrderType.Synchronization2,
                ExternalName = synchronizationOrderDto.ExternalName,
                ItemTotal = orderItemsSum,
                OrderStatus = OrderStatus.Active,
                OrderItems = new List<OrderItem>(),
                OrderPayments = new List<OrderPayment>(),
                CustomerAddressId = customerBuildResult.Item2?.Id,
                CustomerId = customerBuildResult.Item1.Id,
                DeliverPrice = synchronizationOrderDto.DeliveryInfo?.DeliveryPrice ?? 0,
                DeliveryPriceIncluded = synchronizationOrderDto.DeliveryInfo?.IncludeDeliveryPrice == true,
                ServicePercentage = synchronizationOrderDto.ServicePercentage,
                ExternalOrderId = synchronizationOrderDto.EatsId,
                YandexDetail = synchronizationOrderDto.ExtraInfo == null ? null : new YandexOrderDetail
                {
                    ClientArrivementDate = synchronizationOrderDto.ExtraInfo.ClientArrivementDate,
                    CourierArrivementDate = synchronizationOrderDto.ExtraInfo.CourierArrivementDate,
                    DeliveryDate = synchronizationOrderDto.ExtraInfo.DeliveryDate,
                    EatsId = synchronizationOrderDto.EatsId,
                    PickupCode = synchronizationOrderDto.ExtraInfo.PickupCode,
                    Discriminator = synchronizationOrderDto.ExtraInfo.Discriminator,
                },
                SendedToTax = synchronizationOrderDto.Payments.Any(t => t.IsFiscalizedExternally)
            };
            var servicePercentageSum = 0M;
            if (order.OrderType == OrderType.AtTheInstitution)
            {
                // The DTO carries the table's SyncId, not its local Id. A missing table throws
                // instead of returning a failed result.
                var table = await _dbContext.Tables.Select(t => new
                    {
                        t.Id,
                        t.SyncId,
                        t.IsDeleted,
                        HallDeleted = t.Hall.IsDeleted
                    })
                    .FirstOrDefaultAsync(t => t.SyncId == synchronizationOrderDto.TableId);
                if (table == null)
                {
                    throw new ArgumentException(
                        $"Table with sync id {synchronizationOrderDto.TableId} for externalOrderId {synchronizationOrderDto.EatsId} not found");
                }

                order.TableModelId = table.Id;
                order.ServicePercentage = synchronizationOrderDto.ServicePercentage;
                var tableOrder = await _tableOrderService.GetTableOrder(table.Id);
                // A table that is unioned or deleted gets no parent order. Otherwise the new order
                // is attached to the table's current order, but only when one exists with a
                // positive id.
                if (tableOrder.IsUnioned || table.IsDeleted || table.HallDeleted)
                {
                    order.AwaitingEmptyTable = true;
                }
                else
                {
                    order.ParentOrderId = tableOrder.HasOrder && tableOrder.OrderId > 0 ? tableOrder.OrderId : null;
                }

                // Only items flagged UseInServicePercentage count. Example: 3×100 flagged at 10%
                // gives 300×10/100 = 30. Orders of any other type keep servicePercentageSum at 0.
                servicePercentageSum = synchronizationOrderDto.Items.Where(t => t.UseInServicePercentage)
                    .Sum(t => t.Price * t.Quantity) * order.ServicePercentage / 100;
            }

            order.Total = order.ItemTotal + servicePercentageSum + order.DeliverPrice;
            // UpdateOrder also runs BuildOrder, but it copies no OrderNumber onto the existing
            // order.
            order.OrderNumber = await _orderNumberProviderService.GetOrderNumber(order.OrderType);
            var orderItemsResult =
                await PrepareOrderItems(synchronizationOrderDto, order.Created);
            if (!orderItemsResult.IsSuccess)
                return Result<Order>.CreateFail(orderItemsResult.Message);
            order.OrderItems = orderItemsResult.Value.ToList();
            // Price and recipe snapshots are stored only when outcomes are enabled and the order
            // is already closed.
            if (_stateProvider.CanMakeOutcome && order.IsClosed())
            {
                await _dbContext.SetOrderItemsSelfPriceAndRecipeSnapshotId(order.OrderItems);
            }

            // Each payment needs a local payment method with the same GuidId, looked up with one
            // query per payment. The first one that is missing fails the whole build.
            foreach (var paymentDto in synchronizationOrderDto.Payments)
            {
                var paymentMethod = await _dbContext.PaymentMethods.FirstOrDefaultAsync(t => t.GuidId == paymentDto.GuidId);
                if (paymentMethod == null)
                {
                    return Result<Order>.CreateFail($"Payment with id : {paymentDto.GuidId} not found");
                }

                order.OrderPayments.Add(new OrderPayment
                {
                    PaymentAmount = paymentDto.Amount,
                    PaymentMethodId = paymentMethod.Id,
                });
            }

            if (!string.IsNullOrWhiteSpace(synchronizationOrderDto.Comment))
            {
                // A non-blank sync comment is stored twice: in Order.Comment and as an Admin-type
                // comment with the order's creation time.
                order.OrderComments = new List<OrderComment>
                {
                    new OrderComment
                    {
                        CommentType = OrderCommentType.Admin,
                        Content = synchronizationOrderDto.Comment,
                        Created = order.Created
                    }
                };
            }

            return Result<Order>.CreateSuccess(order);
        }

        /// <summary>
        /// Sends the kitchen-desktop notification and then the TV notification. Both callers pass a
        /// null workerId.
        /// </summary>
        private async Task HandleNotification(Order order, OrderItemContainer orderItemContainer, DateTime date,
            int? workerId, string? comment)
        {
            
            
            var entity = new OrderItemChangingEntityModel(order.Id, order.TableModelId, order.OrderNumber, order.Total
                ,date, order.OrderType, workerId, true, comment);
            await _notificationManager.NotifyKitchenDesktopOrderCreatedOrUpdated(new OrderItemChangingEntity(entity),
                orderItemContainer,workerId);

            await _notificationManager.NotifyTvNewOrder(new OrderForTvRequest(order.Created,
                order.OrderNumber, order.Id, false, order.OrderType));
        }

        /// <summary>
        /// Builds the print model from the database through the context and hands it to the kitchen
        /// print service. The Print call is not awaited.
        /// </summary>
        private async Task PrintKitchenPosition(IOrderKitchenData orderKitchenData)
        {
            var printModel = await _dbContext.GenerateKitchenModel(orderKitchenData);
            _kitchenPrintService.Print(printModel);
        }

        /// <summary>
        /// Finds the customer by phone number and creates one if none matches. For a non-blank
        /// delivery address, it finds or creates an address for that customer by exact trimmed
        /// text. CustomerInfo is dereferenced without a null check, so a missing value throws and
        /// is caught by the caller.
        /// </summary>
        private async Task<(Customer, CustomerAddress?)> HandleCustomer(SynchronizationOrderDto synchronizationOrderDto)
        {
            var customer = await _dbContext.Customers.FirstOrDefaultAsync(t =>
                t.PhoneNumber == synchronizationOrderDto.CustomerInfo.PhoneNumber);
            if (customer == null)
            {
                customer = new Customer
                {
                    Created = DateTime.Now,
                    FIO = synchronizationOrderDto.CustomerInfo.Name,
                    PhoneNumber = synchronizationOrderDto.CustomerInfo.PhoneNumber,
                };
                _dbContext.Add(customer);
                await _dbContext.SaveChangesAsync();
            }
            CustomerAddress? address = null;
            if (synchronizationOrderDto.DeliveryInfo != null && !string.IsNullOrWhiteSpace(synchronizationOrderDto.DeliveryInfo.Address))
            {
                // Trims the DTO's own Address in place. The lookup below and the later
                // ExternalOrderDto built from this DTO both see the trimmed text.
                synchronizationOrderDto.DeliveryInfo.Address = synchronizationOrderDto.DeliveryInfo.Address.Trim();
                address = await _dbContext.CustomerAddresses.FirstOrDefaultAsync(t =>
                    t.CustomerId == customer.Id && t.Address == synchronizationOrderDto.DeliveryInfo.Address);
                if (address == null)
                {
                    address = new CustomerAddress
                    {
                        Address = synchronizationOrderDto.DeliveryInfo.Address,
                        CustomerId = customer.Id,
                        FlatNumber = synchronizationOrderDto.DeliveryInfo.FlatNumber,
                        FloorNumber = synchronizationOrderDto.DeliveryInfo.FloorNumber,
                        Entrance = synchronizationOrderDto.DeliveryInfo.Entrance,
                        DeliveryPrice = synchronizationOrderDto.DeliveryInfo.DeliveryPrice,
                        AddressComment = synchronizationOrderDto.DeliveryInfo.AddressComment,
                        Location = synchronizationOrderDto.DeliveryInfo.Latitude == null ||
                                   synchronizationOrderDto.DeliveryInfo.Longitude == null
                            ? null
                            : new Location()
                            {
                                Latitude = synchronizationOrderDto.DeliveryInfo.Latitude,
                                Longitude = synchronizationOrderDto.DeliveryInfo.Longitude
                            },
                    };
                    _dbContext.Add(address);
                    await _dbContext.SaveChangesAsync();
                }
                // An existing address always takes the latest comment. The address is tracked, so
                // the next SaveChangesAsync writes the change.
                address.AddressComment = synchronizationOrderDto.DeliveryInfo.AddressComment;
            }

            return (customer, address);
        }

        /// <summary>
        /// Collects the incoming product ids that have no local product with that ArticulId and
        /// asks the menu API to load only those. Duplicate ids are collapsed by the HashSet.
        /// </summary>
        private async Task ValidateProducts(SynchronizationOrderDto synchronizationOrderDto)
        {
            var productsIdList = synchronizationOrderDto.Items.Select(t => t.ProductId);
            var existingProductIds = _dbContext.Products.Where(x => productsIdList.Contains(x.ArticulId)).Select(t => t.ArticulId).ToHashSet();
            
            var productNotHandledList = new HashSet<int>();
            foreach (var itemProductId in productsIdList)
            {
                if (!existingProductIds.Contains(itemProductId))
                {
                    _logger.LogWarning("Product with id {ProductId} not found and added to loaded list", itemProductId);
                    productNotHandledList.Add(itemProductId);
                }
            }

            // When every product is already known, no API call is made.
            if (!productNotHandledList.Any())
            {
                return;
            }

            // Errors are logged and swallowed, so the build goes on and reports any still-missing
            // product through PrepareOrderItems.
            try
            {
                var menu =
                    await _menuApiService.GetMenuByProductsId(productNotHandledList);
                await _webEvnovikMenuService.HandleWebEvnovikMenu(menu, false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Что то пошло не так при попытке получить меню");
            }
        }

        /// <summary>
        /// Same transaction pattern as CreateOrder, but it requires an existing order and does not
        /// create payment transactions. Success is recorded as ExternalUpdated with the sync
        /// version.
        /// </summary>
        public async Task<Result<ExternalOrderDto>> UpdateOrder(SynchronizationOrderDto synchronizationOrder)
        {
            var order = await _dbContext.Orders.FirstOrDefaultAsync(t => t.OnlineOrderId == synchronizationOrder.Id);
            if (order == null)
            {
                _logger.LogError("Order with articulId {ArticulId} doesnt exist and couldnt be updated",
                    synchronizationOrder.Id);
                return Result<ExternalOrderDto>.CreateFail();
            }

            using var transaction = await _dbContext.Database.BeginTransactionAsync();
            try
            {
                var result = await HandleUpdatingOrderInner(synchronizationOrder);
                if (result.IsSuccess)
                {
                    await transaction.CommitAsync();
                    _externalWaitingOrderStore.AddOrder(result.Value.Id, synchronizationOrder.Id, result.Value.OrderNumber,EOrderType.ExternalUpdated,true,0,"",synchronizationOrder.Version);
                    _logger.LogInformation("Synchronization order with id {ArticulId} handled", synchronizationOrder.Id);
                }
                else
                {
                    _logger.LogError(result.Message);
                    await transaction.RollbackAsync();
                }

                return result;
            }
            catch (Exception e)
            {
                await transaction.RollbackAsync();
                _logger.LogError(e, "Ошибка при изменении external order");
                return Result<ExternalOrderDto>.CreateFail("Ошибка при изменении заказа");
            }
        }

        /// <summary>
        /// Builds a fresh Order from the DTO only as a source of values and never adds that order
        /// to the context. Only comment, totals, customer, address, delivery and service fields are
        /// copied onto the stored order. Status, type, table, number, payment status and Yandex
        /// details keep their stored values.
        /// </summary>
        private async Task<Result<ExternalOrderDto>> HandleUpdatingOrderInner(SynchronizationOrderDto synchronizationOrder)
        {
            await ValidateProducts(synchronizationOrder);
            var orderResult = await BuildOrder(synchronizationOrder);
            if (!orderResult.IsSuccess)
                return Result<ExternalOrderDto>.CreateFail(orderResult.Message);
            // UpdateOrder already confirmed that this order exists. Items and payments are
            // included because the two sync helpers below replace them.
            var existingOrder = await _dbContext.Orders.Include(t => t.OrderItems).Include(t=>t.OrderPayments)
                .FirstOrDefaultAsync(t => t.OnlineOrderId == synchronizationOrder.Id);
            existingOrder.Comment = synchronizationOrder.Comment;
            existingOrder.ItemTotal = orderResult.Value.ItemTotal;
            existingOrder.Total = orderResult.Value.Total;
            existingOrder.CustomerAddressId = orderResult.Value.CustomerAddressId;
            existingOrder.CustomerId = orderResult.Value.CustomerId;
            existingOrder.DeliverPrice = orderResult.Value.DeliverPrice;
            existingOrder.DeliveryPriceIncluded = orderResult.Value.DeliveryPriceIncluded;
            existingOrder.ServicePercentage = orderResult.Value.ServicePercentage;
            // Runs after Total is copied, because the helper writes Total into the first payment's
            // amount.
            UpdateOrderPaymentsIfNeeded(existingOrder, orderResult.Value);
            
            var orderItemContainer = await UpdateOrderItemsIfNeeded(existingOrder, orderResult.Value);

            // сохраняем заказ
            await _dbContext.SaveChangesAsync();
            // Stock, kitchen printing and notifications run only when the item list actually
            // changed. New items are reserved and removed items are passed as removals.
            if (orderItemContainer.CollectionContainsAnyItems)
            {
                await _warehouseStockService.ReserveProductsAsync(
                    orderItemContainer.NewCreatedOrderItems.Select(t => new StockModel(t.ProductId, t.Count)),
                    orderItemContainer.RemovedOrderItem.Select(t => new StockModel(t.ProductId, t.Count)), true);
                // Only the replaced and new items go to the kitchen, not the whole order.
                var itemForKitchen = orderItemContainer.BuildItemsForKitchen().ToList();

                var kitchenOrderData = new OrderKitchenData(DateTime.Now, synchronizationOrder.Comment,
                    existingOrder.OrderNumber, string.Empty, string.Empty, string.Empty, string.Empty, null,
                    existingOrder.OrderType, itemForKitchen);
            
                await PrintKitchenPosition(kitchenOrderData);
                await HandleNotification(existingOrder, orderItemContainer, DateTime.Now, null,
                    synchronizationOrder.Comment);
            }
        
            // Unlike on create, this DTO carries no Yandex details.
            var externalOrderDto = new ExternalOrderDto()
            {
                CustomerAddress = synchronizationOrder.DeliveryInfo?.Address,
                Id = existingOrder.Id,
                CustomerPhoneNumber = synchronizationOrder.CustomerInfo?.PhoneNumber,
                Total = existingOrder.Total,
                OrderType = existingOrder.OrderType,
                Status = existingOrder.OrderStatus,
                CreatedAt = existingOrder.Created,
                OrderNumber = existingOrder.OrderNumber,
                DeliveryPrice = existingOrder.DeliverPrice,
                ExternalOrderType = orderResult.Value.ExternalOrder,
                ExternalName = synchronizationOrder.ExternalName,
                PaymentStatus = existingOrder.ExternalPaymentStatus,
                ExternalOrderId = existingOrder.ExternalOrderId,
                IsClosed = existingOrder.IsClosed()
            };
            // ExternalPaymentStatus is not copied from the rebuilt order, so this check uses the
            // status already stored.
            if (existingOrder.ExternalPaymentStatus == ExternalPaymentStatus.Success ||
                existingOrder.ExternalPaymentStatus == ExternalPaymentStatus.WaitingCheckout)
            {
                await _notificationManager.NotifyNewExternalOrder(externalOrderDto);
                await _notificationManager.PrintOrderExternalGroup(externalOrderDto.Id);
            }
        
            return Result<ExternalOrderDto>.CreateSuccess(externalOrderDto);
        }
        
        /// <summary>
        /// When the items differ, every old item is archived as a RemovedOrderItem and deleted, and
        /// the whole new list is inserted. When they match, a new, empty container is returned and
        /// nothing is touched.
        /// </summary>
        private async Task<OrderItemContainer> UpdateOrderItemsIfNeeded(Order order, Order newOrder)
        {
            if (AreOrderItemsEqual(order.OrderItems, newOrder.OrderItems))
            {
                return new OrderItemContainer();
            }

            // New items go into the highest existing group rather than a new one. Example: old
            // groups 1 and 2 put every new item in group 2; with no old items, group 1 is used.
            var maxGroupNumber = order.OrderItems.Any() ? order.OrderItems.Max(t => t.GroupNumber) : 1;
            var removedAt = DateTime.Now;
            // All archived items share one removal timestamp.
            var removedItems = order.OrderItems.Select(t => RemovedOrderItem.FromOrderItem(t,null,removedAt)).ToList();
            _dbContext.OrderItems.RemoveRange(order.OrderItems);
            _dbContext.RemovedOrderItems.AddRange(removedItems);

            foreach (var item in newOrder.OrderItems)
            {
                item.OrderId = order.Id;
                item.GroupNumber = maxGroupNumber;
                // Both ProductId values are local product ids, because PrepareOrderItems maps
                // ArticulId to Id. Example: old labels ["A",""] and ["A","B"] for the same product
                // become ["A","B"] on each new item with that product.
                item.Labels = order.OrderItems.Where(t => t.ProductId == item.ProductId).SelectMany(t => t.Labels)
                    .Where(t => !string.IsNullOrWhiteSpace(t)).ToHashSet().ToArray();
            }

            _dbContext.OrderItems.AddRange(newOrder.OrderItems);
            var newOrderItemsDto = await newOrder.OrderItems.EnsureFromOrderItems(_dbContext);
            // Archived rows are rebuilt as plain OrderItem objects, with RemovedDate as Created,
            // only so they can be turned into DTOs. They are never added to the context.
            var removedOrderItemsDto = await removedItems.Select(t =>
                new TelviDor.Domain.Entities.OrderItem
                {
                    Count = t.Count,
                    Price = t.Price,
                    ProductId = t.ProductId,
                    Total = t.Total,
                    Comment = t.Comment,
                    Created = t.RemovedDate,
                    GroupNumber = t.GroupNumber,
                    OrderId = t.OrderId,
                    Id = t.Id,
                    GuestIdentity = t.GuestIdentity,
                }).EnsureFromOrderItems(_dbContext);
            // Snapshots are taken only when outcomes are enabled and the stored order is already
            // closed.
            if (_stateProvider.CanMakeOutcome && order.IsClosed())
            {
                await _dbContext.SetOrderItemsSelfPriceAndRecipeSnapshotId(newOrder.OrderItems);
            }

            return OrderItemContainer.Create(newOrderItemsDto,
                null, removedOrderItemsDto);
        }

        /// <summary>
        /// Replaces all payments when the list of payment methods differs. Whether or not it
        /// replaces them, it then sets the first entry of the order's payment collection to the
        /// order total.
        /// </summary>
        private void UpdateOrderPaymentsIfNeeded(Order order, Order newOrder)
        {
            if (!AreOrderPaymentsEqual(order, newOrder))
            {
                _dbContext.OrderPayments.RemoveRange(order.OrderPayments);
                foreach (var orderPayment in newOrder.OrderPayments)
                {
                    orderPayment.OrderId = order.Id;
                }
                _dbContext.AddRange(newOrder.OrderPayments);
            }

            if (order.OrderPayments.Any())
            {
                order.OrderPayments.First().PaymentAmount = order.Total;
            }
        }
        /// <summary>
        /// Compares only payment method ids, and in their given order. Amounts are ignored.
        /// Example: [1,2] against [2,1] counts as different, while [1] at 100 against [1] at 200
        /// counts as equal.
        /// </summary>
        private bool AreOrderPaymentsEqual(Order order, Order newOrder)
        {
            var oldPayments = order.OrderPayments.Select(t => t.PaymentMethodId);
            var newPayments = newOrder.OrderPayments.Select(t => t.PaymentMethodId);
            return oldPayments.SequenceEqual(newPayments);
        }
        /// <summary>
        /// Compares the two lists as sorted sequences of product, price and count, so input order
        /// does not matter. Comments, labels and the service flag are ignored. Example: {A×1, B×2}
        /// equals {B×2, A×1}, but {A×1, A×1} differs from {A×2}.
        /// </summary>
        private bool AreOrderItemsEqual(IEnumerable<TelviDor.Domain.Entities.OrderItem> oldItems,
            IEnumerable<TelviDor.Domain.Entities.OrderItem> newItems)
        {
            var oldValue = oldItems.Select(t => new {t.ProductId, t.Price, t.Count}).OrderBy(t=>t.ProductId).ThenBy(t=>t.Price).ThenBy(t=>t.Count);
            var newValue = newItems.Select(t => new {t.ProductId, t.Price, t.Count}).OrderBy(t=>t.ProductId).ThenBy(t=>t.Price).ThenBy(t=>t.Count);
            return oldValue.SequenceEqual(newValue);
        }

        /// <summary>
        /// Runs without its own transaction. Cancellation itself is left to the order-complete
        /// manager, and the store entry is added only when that succeeds.
        /// </summary>
        public async Task<Result> CancelOrder(int onlineOrderId, string comment)
        {
            _logger.LogInformation("Попытка отмены внешнего закза order server id :{ServerId} коментарий отмены : {Comment}",
                onlineOrderId, comment);
            var order = await _dbContext.Orders
                .AsNoTracking()
                .Where(t => t.OnlineOrderId == onlineOrderId)
                .Include(t => t.YandexDetail)
                .FirstOrDefaultAsync();
            if (order == null)
            {
                _logger.LogWarning("Order with id {OrderId} not found", onlineOrderId);
                return Result.CreateFail("Unable cancel order");
            }
            if (order.YandexDetail != null)
            {
                order.YandexDetail.CancelComment = comment;
            }
            var result = await _orderCompleteManager.CancelOrder(new CancelOrderDto(order.Id, null, false, null, comment)
            {
                CancelingFromExternal = true
            });

            if (!result.IsSuccess)
            {
                return Result.CreateFail("Unable cancel order");
            }

            await _dbContext.SaveChangesAsync();
            // OnlineOrderId cannot be null here, because the order was found by matching it.
            _externalWaitingOrderStore.AddOrder(order.Id, order.OnlineOrderId!.Value,order.OrderNumber,EOrderType.ExternalCanceled,true);

            return Result.Success;
        }

        /// <summary>
        /// Turns each sync item into an OrderItem for the local product whose ArticulId matches
        /// ProductId, and fails on the first unmatched one. Repeated products stay separate items.
        /// Example: price 150 and quantity 2 give Total 300, with guest 1 and group 1.
        /// </summary>
        private async Task<Result<IEnumerable<OrderItem>>> PrepareOrderItems(
            SynchronizationOrderDto synchronizationOrderDto, DateTime createdAt)
        {
            var orderItems = new List<OrderItem>();
            var productsIdList = synchronizationOrderDto.Items.Select(t => t.ProductId);
            // One query loads every referenced product into a dictionary keyed by ArticulId, so
            // the loop below makes no further database calls.
            var productsDict = await _dbContext.Products.Where(t => productsIdList.Contains(t.ArticulId)).ToDictionaryAsync(t =>t.ArticulId,t=> new
            {
                t.Title,
                t.Id,
                t.IsDeleted,
                t.InSale
            });
            
            foreach (var itemDto in synchronizationOrderDto.Items)
            {
                if (!productsDict.ContainsKey(itemDto.ProductId))
                {
                    return Result<IEnumerable<OrderItem>>.CreateFail($"Product with server id : {itemDto.ProductId} not found");
                }

                var product = productsDict[itemDto.ProductId];
                var orderItem = new OrderItem
                {
                    GuestIdentity = 1,
                    GroupNumber = 1,
                    Count = itemDto.Quantity,
                    Price = itemDto.Price,
                    Total = itemDto.Price * itemDto.Quantity,
                    UseInServicePercentage = itemDto.UseInServicePercentage,
                    Created = createdAt,
                    ProductId = product.Id,
                    Labels = Array.Empty<string>()
                };
                orderItems.Add(orderItem);
            }

            return Result<IEnumerable<OrderItem>>.CreateSuccess(orderItems);
        }
    }
}
