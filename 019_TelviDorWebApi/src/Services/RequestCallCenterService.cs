using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Domain.Dtos;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Domain.Services;
using TelviDor.Infrastructure.Context;
using TelviDor.Infrastructure.Exceptions;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Response;
using TelviDor.WebApi.Exceptions;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Services.Regos;
using TelviDor.WebApi.Services.WebSocket.Handlers;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Telvidor.Printing.Services;

namespace TelviDor.WebApi.Services
{
    public class RequestCallCenterService : IRequestCallCenterService
    {
        private readonly WebSocketClientProvider _webSocketClientProvider;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IKitchenPrintService _kitchenPrintService;
        private readonly ISignalRClientProvider _signalRClientProvider;
        private readonly IHubContext<CommonHub> _commonHub;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly ICallCenterSendedOrderStore _callCenterSendedOrderStore;
        private readonly IFoodPointComingOrderStore _foodPointComingOrderStore;
        private readonly ICallCenterOrderApiService _callCenterOrderApiService;
        private readonly IWebsocketCRUDMessageHandler _websocketCRUDMessageHandler;
        private readonly IWebsocketFoodPointOrderStatusChangedMessageHandler _websocketFoodPointOrderStatusChangedMessageHandler;
        private readonly ILogger<RequestCallCenterService> _logger;

        /// <summary>
        /// Read from the provider on every access. It is also sent as OrganizationType and used to
        /// find the matching RegosDevice by token.
        /// </summary>
        public string Key => _regEditValueProvider.GetUniqueClientKeyValue();
        public bool IsCallCenter { get; }
        /// <summary>
        /// Pings a fixed host synchronously on every read, so reading this property blocks the
        /// caller until the ping returns.
        /// </summary>
        public bool HasInternet => CheckConnectivity();
        public bool AutoCompleteOrder { get; }

        private readonly string _addressForPing = "google.com";
        private int _subscribed;

        public RequestCallCenterService(WebSocketClientProvider webSocketClientProvider,
            IServiceScopeFactory serviceScopeFactory,
            IKitchenPrintService kitchenPrintService,
            ISignalRClientProvider signalRClientProvider,
            IHubContext<CommonHub> commonHub,
            IRegEditValueProvider regEditValueProvider,
            ICallCenterSendedOrderStore callCenterSendedOrderStore,
            IFoodPointComingOrderStore foodPointComingOrderStore,
            ICallCenterOrderApiService callCenterOrderApiService,
            IWebsocketCRUDMessageHandler websocketCRUDMessageHandler,
            IWebsocketFoodPointOrderStatusChangedMessageHandler websocketFoodPointOrderStatusChangedMessageHandler,
            IConfiguration configuration,
            ILogger<RequestCallCenterService> logger)
        {
            _logger = logger;
            _webSocketClientProvider = webSocketClientProvider;
            _serviceScopeFactory = serviceScopeFactory;
            _kitchenPrintService = kitchenPrintService;
            _signalRClientProvider = signalRClientProvider;
            _commonHub = commonHub;
            _regEditValueProvider = regEditValueProvider;
            _callCenterSendedOrderStore = callCenterSendedOrderStore;
            _foodPointComingOrderStore = foodPointComingOrderStore;
            IsCallCenter = _regEditValueProvider.IsCallCenter;
            _callCenterOrderApiService = callCenterOrderApiService;
            _websocketCRUDMessageHandler = websocketCRUDMessageHandler;
            _websocketFoodPointOrderStatusChangedMessageHandler = websocketFoodPointOrderStatusChangedMessageHandler;

            // AutoCompleteOrder stays false when the section is missing or its value is not "true"
            // or "false". bool.TryParse ignores case.
            if (configuration.GetSection("AutoCompleteCallCenterOrder").Exists())
            {
                var section = configuration.GetSection("AutoCompleteCallCenterOrder");
                var success = bool.TryParse(section.Value, out var parsedValue);
                if (success)
                {
                    AutoCompleteOrder = parsedValue;
                }
            }
        }
        /// <summary>
        /// Called on every request by CallCenterActivationMiddleware and once by the websocket
        /// job; only the first call subscribes, so each message is handled once.
        /// </summary>
        public void SubscribeWebSocketMessages()
        {
            if (Interlocked.Exchange(ref _subscribed, 1) == 0)
                _webSocketClientProvider.OnMessageReceivedEvent += WebSocketClientProvider_OnMessageReceivedEvent;
        }
        /// <summary>
        /// Handles each text frame from the call-center websocket. A literal "pong" is a keep-alive
        /// reply and carries no JSON. Every other frame is parsed as RootFromCallCenterModel and
        /// sent to at most one handler, picked by which fields it carries.
        /// </summary>
        private void WebSocketClientProvider_OnMessageReceivedEvent(Websocket.Client.ResponseMessage responseMessage)
        {
            if (responseMessage.Text == "pong")
            {
                return;
            }
            try
            {
                var result = JsonConvert.DeserializeObject<RootFromCallCenterModel>(responseMessage.Text);
                RootFromCallCenterModel root = result;

                var res = result.Build();
                FromCallCenterModel model = res;


                Task task = null;

                // An order arrives with its items in a separate list; it takes the path of the
                // sync hub's orders (HandleOrderComingFromServer below).
                if (model.Order != null)
                {
                    model.Order.OrderItems = model.OrderItem;
                    task = HandleOrderComingFromServer(model);
                }
#if false // the old order paths of another version (left out below); HandleOrderComingFromServer serves them
                if (model.Order != null)
                {
                    // The order arrives with its items in a separate list. They are attached here
                    // so the create and update paths can read them from model.Order.OrderItems.
                    model.Order.OrderItems = model.OrderItem;

                    if (model.OrgType == CallCenterConstants.FoodPoint)
                    {

                        task = CreateOrderToFoodPointComingFromServer(model);
                    }
                    if (model.OrgType == CallCenterConstants.CallCenter)
                    {
                        task = CreateOrderToCallCenterComingFromServer(model);
                    }
                }
#endif
                // CRUD messages are applied only when this install is not a call center.
                if (!string.IsNullOrWhiteSpace(root.Action) && !IsCallCenter)
                {
                    task = _websocketCRUDMessageHandler.CRUD(root);
                }
                if (root.IsFoodPointStatusChanged)
                {
                    task = _commonHub.Clients.All.SendAsync("FoodPointConnectionState", new FoodPointConnection()
                    {
                        FoodPointId = root.FoodPointId,
                        State = root.Status,
                    });
                }

                // A zero OrderIdFromCallCenter means the message carries no order status change.
                if (root.OrderIdFromCallCenter != 0)
                {
                    if (root.OrderStatus == CallCenterConstants.Completed)
                    {
                        task = _websocketFoodPointOrderStatusChangedMessageHandler.FoodPointOrderHasBeenClosed(root.OrderIdFromCallCenter);
                    }
                    if (root.OrderStatus == CallCenterConstants.OnTheWay)
                    {
                        task = _websocketFoodPointOrderStatusChangedMessageHandler.FoodPointOrderChangedStatusOnTheWay(root.OrderIdFromCallCenter);
                    }
                }
#if false // left out with the order paths below: Order.NotEnoughInFoodPointProductsId does not exist in this version
                if (!string.IsNullOrWhiteSpace(root.NoProductsInSaleMessage))
                {
                    task = ProductNotInSaleInFoodPoint(root);
                }
#endif
                // Both ids must be non-zero. This is the server's reply that links a locally
                // created order (MyOrderId) to its remote articul id.
                if (root.MyOrderId != 0 && root.ArticulId != 0)
                {
                    task = OnOrderCreatedServerResponse(root.MyOrderId, root.ArticulId);
                }
                if (root.OrderCompletedByCourier != null)
                {
                    task = OrderCompletedByCourierHandler(root.OrderCompletedByCourier);
                }
                if (root.AcceptedFromFoodPoint != null)
                {
                    task = AcceptedFromFoodPointHandler(root.AcceptedFromFoodPoint);
                }

                // Every matching branch above overwrites task, so when one message sets several of
                // these fields only the last matching handler runs. For example, a message with
                // both OrderCompletedByCourier and AcceptedFromFoodPoint runs only
                // AcceptedFromFoodPointHandler. Keep this order in mind before adding a branch.
                if (task != null)
                {
                    // Each handler is chained off a background task and never awaited here, so
                    // this event handler returns at once and a failure inside the task is not
                    // logged by the catch below.
                    Task.Run(async () =>
                    {
                        await task;
                    });
                }

            }
            catch (Exception ex)
            {
                // Parse errors and errors thrown while picking a handler end here. Errors thrown
                // later inside the background task do not.
                _logger.LogError("Error while recieving and parsing json {0}\nerror{1}\n{2}", responseMessage.Text, ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// Sends a local order to the call center. The send is recorded in the store only if
        /// building and sending the message throw nothing. Any exception is logged and swallowed,
        /// so callers never see a failure.
        /// </summary>
        public async Task SendOrderToCallCenterServer(FoodPointOrder foodPointOrder, bool isUpdate)
        {
            try
            {
                await SendOrderToCallCenterServerInner(
                    foodPointOrder,
                    (order) =>
                    {
                        // Only the exact flag combination FromCallCenter|Deliver maps to
                        // "deliver". Every other type, including a plain Deliver, is sent as
                        // "take_away".
                        order.OrderTypeStr = foodPointOrder.Order.OrderType == (OrderType.FromCallCenter | OrderType.Deliver) ? "deliver" : "take_away";
                        object jsonRoot = new
                        {
                            FoodPointId = foodPointOrder.FoodPointId,
                            CallCenterFoodPointOrder = order,
                            OrganizationType = Key,
                            MyOrderId = foodPointOrder.Order.Id,
                            OrgType = CallCenterConstants.CallCenter,
                            OrderIdFromCallCenter = foodPointOrder.Order.Id,
                            removedOrderItems = foodPointOrder.RemovedOrderItems ?? Enumerable.Empty<OrderItemBase>(),
                            UpdatedOrderItems = foodPointOrder.UpdatedOrderItems ?? Enumerable.Empty<OrderItemBase>()
                        };
                        // An update for an order that has no remote articul id yet (order.Id is
                        // its ArticulId) is wrapped one level deeper, under a "jsonRoot" property,
                        // instead of being sent flat.
                        if (isUpdate && order.Id == 0)
                        {
                            return new
                            {
                                jsonRoot,
                            };
                        }
                        return jsonRoot;
                    });
                _callCenterSendedOrderStore.AddSendedOrder(foodPointOrder.Order.Id, foodPointOrder.Order.ArticulId);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while create order for server {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Builds the wire model of an order in its own DI scope and database context, lets onJson
        /// shape the final JSON root, and sends it over the websocket. It mutates ProductId on
        /// RemovedOrderItems and UpdatedOrderItems in place, from the local id to the product's
        /// ArticulId, so the caller's lists hold remote ids afterward.
        /// </summary>
        private async Task SendOrderToCallCenterServerInner(
            FoodPointOrder foodPointOrder,
            Func<CallCenterFoodPointOrder, object> onJson)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            TelviDor.Shared.Models.CustomerAddressLocation addressLocation = null;
            var customerPhoneNumber = foodPointOrder.CustomerPhoneNumber;
            // When no phone number is passed, it falls back to the stored customer. A missing
            // customer makes customer.PhoneNumber throw a NullReferenceException.
            if (string.IsNullOrWhiteSpace(customerPhoneNumber))
            {
                var customer = await db.Customers.FirstOrDefaultAsync(x => x.Id == foodPointOrder.Order.CustomerId);
                customerPhoneNumber = customer.PhoneNumber;
            }
            var customerAddress = foodPointOrder.CustomerAddress;
            if (foodPointOrder.Order.CustomerAddressId != null)
            {
                var orderLocation = await db.CustomerAddresses.AsNoTracking().FirstOrDefaultAsync(x => x.Id == foodPointOrder.Order.CustomerAddressId);
                // A location is sent only when both coordinates are present. Otherwise
                // CustomerAddressLocation stays null.
                if (orderLocation?.Location != null
                    && !string.IsNullOrWhiteSpace(orderLocation.Location.Latitude)
                    && !string.IsNullOrWhiteSpace(orderLocation.Location.Longitude))
                {
                    addressLocation = new TelviDor.Shared.Models.CustomerAddressLocation()
                    {
                        Latitude = orderLocation.Location.Latitude,
                        Longitude = orderLocation.Location.Longitude,
                    };
                }
            }
            if (string.IsNullOrWhiteSpace(customerAddress))
            {
                if (foodPointOrder.Order.CustomerAddressId != null)
                {
                    var address = await db.CustomerAddresses.AsNoTracking().FirstOrDefaultAsync(x => x.Id == foodPointOrder.Order.CustomerAddressId);
                    customerAddress = address?.Address;
                }
            }

            // Counts Payme payments recorded for this order. Exactly one gives "payme". Zero, or
            // two or more, gives "cash".
            var n = await db.OrderPayments.AsNoTracking().Where(x => x.PaymentMethod.Type == PaymentType.PayMe).CountAsync(x => x.OrderId == foodPointOrder.Order.Id);

            var order = new CallCenterFoodPointOrder()
            {
                CustomerAddress = customerAddress,
                CustomerPhone = customerPhoneNumber,
                Comment = foodPointOrder.Order.Comment,
                DiscountAmount = foodPointOrder.Order.DiscountAmount,
                DiscountPercent = foodPointOrder.Order.DiscountPercent,
                Total = foodPointOrder.Order.ItemTotal + foodPointOrder.Order.VATTotal + foodPointOrder.Order.DeliverPrice,
                OrderItems = new List<CallCenterFoodPointOrderItem>(),
                Status = CallCenterConstants.Received,
                Id = foodPointOrder.Order.ArticulId,
                CustomerAddressLocation = addressLocation,
                ToTheDoor = foodPointOrder.Order.ToTheDoor,
                OrderNumber = foodPointOrder.Order.OrderNumber,
                DeliverPrice = foodPointOrder.Order.DeliverPrice,
                PaymentMethodStr = n == 1 ? "payme" : "cash",
#if false // Order.SendTax: old version, no current counterpart
                SendTax = foodPointOrder.Order.SendTax,
#endif
                VATTotal = foodPointOrder.Order.VATTotal
            };

            // Items with the same product are merged into one line. Count and Total are summed,
            // while Price, the id and VATPercent come from the first item that has an ArticulId,
            // or else the first item. For example, two lines of product 7 with counts 1 and 2 and
            // totals 10 and 20 go out as one line of count 3, total 30.
            var groupedOrderItems = foodPointOrder.Order.OrderItems.GroupBy(x => x.ProductId);
            foreach (var group in groupedOrderItems)
            {
                var toatal = group.Sum(x => x.Total);
                var count = group.Sum(x => x.Count);
                var productId = group.Key;
                var firstOrderItemWithArticulId = group.FirstOrDefault(x => x.ArticulId != default);
                if (firstOrderItemWithArticulId == null)
                {
                    firstOrderItemWithArticulId = group.FirstOrDefault();
                }

                // A product id with no matching row makes product.ArticulId throw, and nothing is
                // sent.
                var product = await db.Products.FirstOrDefaultAsync(x => x.Id == productId);

                var orderItem = new CallCenterFoodPointOrderItem()
                {
                    Count = (double)count,
                    Total = toatal,
                    Price = firstOrderItemWithArticulId.Price,
                    ProductId = product.ArticulId,
                    Id = firstOrderItemWithArticulId.ArticulId,
                    VATPercent = firstOrderItemWithArticulId.VATPercent,
                };
                order.OrderItems.Add(orderItem);
            }
            if (foodPointOrder.RemovedOrderItems != null)
            {
                foreach (var removed in foodPointOrder.RemovedOrderItems)
                {
                    var product = await db.Products.FirstOrDefaultAsync(x => x.Id == removed.ProductId);
                    removed.ProductId = product.ArticulId;
                }
            }
            if (foodPointOrder.UpdatedOrderItems != null)
            {
                foreach (var updated in foodPointOrder.UpdatedOrderItems)
                {
                    var product = await db.Products.FirstOrDefaultAsync(x => x.Id == updated.ProductId);
                    updated.ProductId = product.ArticulId;
                }
            }
            var jsonRoot = onJson(order);

            string json = JsonConvert.SerializeObject(jsonRoot);

            _webSocketClientProvider.SendMessage(json);
            _logger.LogInformation("Order sended {0}", json);
        }
        /// <summary>
        /// An order pushed over the websocket becomes a local order the way the sync hub's orders
        /// do (FoodPoint.ICallCenterOrderHandler.UpdateOrder: created, or updated when an order with
        /// its id as OnlineOrderId exists; as for the hub's orders, the order validation refuses an
        /// update that changes an online order's totals). Totals come from its lines: the discount is the percent
        /// of the lines when set, else the amount; the one payment (the method of its payment type,
        /// none if there is no such method) is lines + delivery - discount. The local order keeps
        /// the call-centre id as ArticulId, by which the later websocket messages find it. A food
        /// point answers the call centre over the websocket; a call centre reports it received.
        /// </summary>
        private async Task HandleOrderComingFromServer(FromCallCenterModel callCenterModel)
        {
            var order = callCenterModel.Order;
            try
            {
                using var scope = _serviceScopeFactory.CreateScope();
                var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
                var items = order.OrderItems ?? new List<CallCenterFoodPointOrderItem>();
                var itemTotal = items.Sum(x => x.Total);
                var discount = order.DiscountPercent != 0 ? itemTotal * order.DiscountPercent / 100 : order.DiscountAmount;
                var payedTotal = itemTotal + order.DeliverPrice - discount;
                var paymentMethod = await db.PaymentMethods.Where(x => x.Type == order.PaymentMethod).Select(x => x.GuidId).FirstOrDefaultAsync();
                var result = await scope.ServiceProvider.GetRequiredService<FoodPoint.ICallCenterOrderHandler>().UpdateOrder(new OrderFromCallCenter
                {
                    Id = order.Id,
                    IdempotencyId = Guid.NewGuid().ToString(),
                    Total = itemTotal,
                    TotalDiscount = discount,
                    PayedTotal = payedTotal,
                    PhoneNumber = order.CustomerPhone,
                    CustomerAddress = order.CustomerAddress,
                    DiscountPercent = order.DiscountPercent,
                    DiscountAmount = order.DiscountAmount,
                    CommentToCheque = order.Comment,
                    SendTax = order.SendTax,
                    DeliverPrice = order.DeliverPrice,
                    ToTheDoor = order.ToTheDoor,
                    OrderType = order.OrderType,
                    OrderItems = items.Select(x => new CallCenterOrderItem { ProductId = x.ProductId, Price = x.Price, Count = (decimal)x.Count, Total = x.Total, UseInServicePercentage = true }).ToList(),
                    OrderPayments = paymentMethod == null ? new List<CallCenterOrderPayment>()
                        : new List<CallCenterOrderPayment> { new() { PaymentMethodGuidId = paymentMethod, PaymentAmount = payedTotal } }
                });
                if (!result.IsSuccess)
                {
                    _logger.LogError("Order {0} from the call centre is not taken: {1} {2}", order.Id, result.ErrorCode, result.Message);
                    return;
                }

                await db.Orders.Where(x => x.Id == result.Value.Id).ExecuteUpdateAsync(x => x.SetProperty(t => t.ArticulId, order.Id));
                if (callCenterModel.OrgType == CallCenterConstants.FoodPoint)
                {
                    _foodPointComingOrderStore.AddOrder(order.Id);
                    _webSocketClientProvider.SendMessage(JsonConvert.SerializeObject(new { IsSuccess = true, result.Value.OrderNumber, OrderArticulId = order.Id }));
                }
                if (callCenterModel.OrgType == CallCenterConstants.CallCenter)
                {
                    await _callCenterOrderApiService.ChangeCallCenterOrderStatus(order.Id, CallCenterConstants.Received);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in HandleOrderComingFromServer {0}", ex.ToString());
            }
        }
#if false // order create/update from the call-centre websocket: old order model (PayedTotal, PaymentMethod enum, SendTax, RegosDevices/OrderIdForVCR, NotEnoughInFoodPointProductsId); HandleOrderComingFromServer above serves these messages through FoodPoint/CallCenterOrderReciever
        /// <summary>
        /// Handles an order pushed to this food point. If an order with the same call-center id
        /// already exists it is updated, otherwise it is created and printed. Screens are then
        /// notified and a success reply is sent back. Known stock and sale failures are reported to
        /// the server with the offending product ids. Any other failure is only logged and no reply
        /// is sent.
        /// </summary>
        public async Task CreateOrderToFoodPointComingFromServer(FromCallCenterModel callCenterModel)
        {
            try
            {
                var order = await UpdateOrderInnerIfExist(callCenterModel);
                // Only a newly created order is printed here. The update path prints just the
                // changed lines itself.
                order ??= await CreateOrderInner(callCenterModel, callCenterModel.Order.OrderType, print: true);
                _foodPointComingOrderStore.AddOrder(callCenterModel.Order.Id);
                int count = _signalRClientProvider.ConnectionClients.Count;

                _logger.LogInformation("ConnectionClientCount {0}", count);

                await _commonHub.Clients.All.SendAsync("PrintOrder", new PrintOrderRequest()
                {
                    OrderId = order.OrderId,
                    AutoCompleteOrder = order.AutoCompleteOrder,
                });
                await _commonHub.Clients.All.SendAsync("FoodPointOrder", order);

                var outputJson = JsonConvert.SerializeObject(
                    new
                    {
                        IsSuccess = true,
                        OrderNumber = order.OrderNumber,
                        OrderArticulId = callCenterModel.Order.Id
                    });
                _webSocketClientProvider.SendMessage(outputJson);
            }
            catch (NotEnoughReadyProductInWarehouseException ex)
            {
                string productArticulId = string.Join('-', ex.ProductArticulId);
                _logger.LogError("Error in CreateOrderToFoodPointComingFromServer products not enough warehouse {0}", productArticulId);
                var jsonRoot = new
                {
                    IsSuccess = 1,
                    ProductsId = new[] { ex.ProductArticulId },
                    OrderId = callCenterModel.Order.Id
                };
                var json = JsonConvert.SerializeObject(jsonRoot);
                _webSocketClientProvider.SendMessage(json);
            }
            catch (ProductNotInSaleException ex)
            {
                string productArticulId = string.Join('-', ex.ProductsId);
                _logger.LogError("Error in CreateOrderToFoodPointComingFromServer products not in sale {0}", productArticulId);

                var jsonRoot = new
                {
                    IsSuccess = 1,
                    ProductsId = ex.ProductsId,
                    OrderId = callCenterModel.Order.Id
                };
                var json = JsonConvert.SerializeObject(jsonRoot);
                _webSocketClientProvider.SendMessage(json);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in CreateOrderToFoodPointComingFromServer {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Handles an order pushed to a call-center install. It stores the order, shows it on
        /// screens, then reports the Received status back through the API.
        /// </summary>
        public async Task CreateOrderToCallCenterComingFromServer(FromCallCenterModel callCenterModel)
        {
            try
            {
                var order = await CreateOrderComingFromRemoteServerInner(callCenterModel);
                await this._commonHub.Clients.All.SendAsync("CallCenterOrder", order);
                await _callCenterOrderApiService.ChangeCallCenterOrderStatus(order.ArticulId, CallCenterConstants.Received);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in CreateOrderToCallCenterComingFromServer {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Creates a local order from a call-center model inside one DI scope. It finds or creates
        /// the customer and address, checks that every product is in sale, saves the order,
        /// consumes ready stock, optionally prints a kitchen ticket, pushes screen updates, tries
        /// to register the order with the fiscal device, and queues everything for synchronization.
        /// The customer and address rows are saved before the in-sale check, so they stay in the
        /// database even when that check throws ProductNotInSaleException.
        /// </summary>
        public async Task<CallCenterOrderDTO> CreateOrderInner(FromCallCenterModel callCenterModel, OrderType orderType, bool print = false)
        {

            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            var readyProductConsumptionDataService = scope.ServiceProvider.GetRequiredService<IReadyProductConsumptionDataService>();
            var warehouseApi = scope.ServiceProvider.GetRequiredService<ICallCenterReadyProductWarehouseApiService>();
            var synchronizationModelCreator = scope.ServiceProvider.GetRequiredService<ISynchronizationModelCreator>();

            var callCenterOrder = callCenterModel.Order;
            // The newest shift that is not closed is used. When none is open, the order is saved
            // with a null ShiftId.
            var shift = await db.Shifts.OrderByDescending(x => x.Id).FirstOrDefaultAsync(x => x.Closed == default);

            int? shiftId = shift?.Id;
            // Customers are matched by exact phone string. Unlike the remote-server path, no "+"
            // is added here, so "998..." and "+998..." become two customers.
            var customer = await db.Customers.FirstOrDefaultAsync(x => x.PhoneNumber == callCenterOrder.CustomerPhone);
            if (customer == null)
            {
                customer = new Customer()
                {
                    Created = System.DateTime.Now,
                    PhoneNumber = callCenterOrder.CustomerPhone
                };
                db.Customers.Add(customer);
                await db.SaveChangesAsync();

                synchronizationModelCreator.Builder
                    .AddNew(MapperHelper.Map(customer));
            }
            CustomerAddress customerAddress = null;
            if (!string.IsNullOrWhiteSpace(callCenterOrder.CustomerAddress))
            {
                // Addresses are matched case-insensitively and only among this customer's
                // addresses.
                var toLowerAddress = callCenterOrder.CustomerAddress.ToLower();
                customerAddress = await db.CustomerAddresses.AsNoTracking()
                    .FirstOrDefaultAsync(x => x.Address.ToLower() == toLowerAddress
                    && x.CustomerId == customer.Id);

                if (customerAddress == null)
                {
                    customerAddress = new CustomerAddress()
                    {
                        Address = callCenterOrder.CustomerAddress,
                        CustomerId = customer.Id,
                        Location = new Location()
                        {
                            Latitude = callCenterOrder.CustomerAddressLocation?.Latitude,
                            Longitude = callCenterOrder.CustomerAddressLocation?.Longitude
                        },
                        DeliveryPrice = callCenterOrder.DeliverPrice
                    };
                    db.Add(customerAddress);
                    await db.SaveChangesAsync();
                    synchronizationModelCreator.Builder.AddNew(MapperHelper.Map(customerAddress));
                }
                else if (callCenterOrder.CustomerAddressLocation != null)
                {
                    // Coordinates from the call center fill an existing address only when a
                    // coordinate is missing. Stored coordinates are never overwritten here.
                    customerAddress.Location ??= new Domain.Entities.Location();
                    if (string.IsNullOrWhiteSpace(customerAddress.Location.Latitude) ||
                        string.IsNullOrWhiteSpace(customerAddress.Location.Longitude))
                    {
                        customerAddress.Location = new Domain.Entities.Location()
                        {
                            Latitude = callCenterOrder.CustomerAddressLocation?.Latitude,
                            Longitude = callCenterOrder.CustomerAddressLocation?.Longitude,
                        };
                        db.Update(customerAddress);
                    }
                }
                // A different delivery price overwrites the stored address price every time, so
                // the address keeps the latest price from the call center.
                if (customerAddress.DeliveryPrice != callCenterOrder.DeliverPrice)
                {
                    customerAddress.DeliveryPrice = callCenterOrder.DeliverPrice;
                    db.Update(customerAddress);
                }
            }

            string orderNumber = await db.GenerateOrderNumber(orderType);
            string kitchenComment = string.Empty;
            string chequeComment = callCenterOrder.Comment;
            var order = new TelviDor.Domain.Entities.Order()
            {
                Comment = chequeComment,
                CustomerAddressId = customerAddress?.Id,
                CustomerId = customer.Id,
                Total = callCenterOrder.Total,
                DiscountAmount = callCenterOrder.DiscountAmount,
                DiscountPercent = callCenterOrder.DiscountPercent,
                DeliverPrice = callCenterOrder.DeliverPrice,
                ArticulId = callCenterOrder.Id,
                OrderType = orderType,
                OrderNumber = orderNumber,
                Created = System.DateTime.Now,
                OrderItems = new List<Domain.Entities.OrderItem>(),
                CallCenterOrderId = callCenterModel.OrderIdFromCallCenter,
                OrderStatus = orderType == OrderType.FromCallCenter ? OrderStatus.Received : OrderStatus.Closed,
                TotalDiscount = HelperMethod.CalculateDiscountTotal(callCenterOrder.Total, callCenterOrder.DiscountAmount, callCenterOrder.DiscountPercent),
                ShiftId = shiftId,
                ToTheDoor = callCenterOrder.ToTheDoor,
                SendTax = callCenterModel.Order.SendTax,
                SendedToTax = callCenterModel.Order.PaymentMethod == PaymentMethod.Payme,
                VATTotal = callCenterModel.Order.VATTotal,
                DeliveryPriceIncluded = true
            };
            // PayedTotal here leaves out DeliverPrice, while the remote-server path and the update
            // path add it. The order is saved with DeliveryPriceIncluded set to true.
            order.PayedTotal = order.Total - order.TotalDiscount;
            order.OrderPayments = new List<OrderPayment>()
            {
                new OrderPayment()
                {
                    // A Payme payment is recorded with amount 0, and SendedToTax is set to true
                    // above, so the fiscal send below is skipped for Payme orders.
                    PaymentAmount = callCenterOrder.PaymentMethod == PaymentMethod.Payme ? 0 : order.PayedTotal,
                    PaymentMethod = callCenterOrder.PaymentMethod
                }
            };

            // The comment is split into a kitchen part and a cheque part only for Deliver and
            // TakeAway. Other types keep the whole comment on the cheque, and the kitchen ticket
            // gets an empty comment.
            if (orderType == OrderType.Deliver || orderType == OrderType.TakeAway)
            {
                (kitchenComment, chequeComment) = HelperMethod.RetriveKitchenAndChequeComment(callCenterOrder.Comment);
                _logger.LogInformation("Comment {0} kitchenComment {1} chequeComment {2}", callCenterOrder.Comment, kitchenComment, chequeComment);
                if (!string.IsNullOrWhiteSpace(kitchenComment))
                {
                    var orderComment = new OrderComment()
                    {
                        CommentType = OrderCommentType.Kitchen,
                        Content = kitchenComment,
                        Created = DateTime.Now,
                    };
                    order.OrderComments = new List<OrderComment>();
                    order.OrderComments.Add(orderComment);
                }
                order.Comment = chequeComment;
            }
            if (AutoCompleteOrder)
            {
                order.Closed = DateTime.Now;
            }
            var productsNotInSale = new List<int>();
            // Lines with the same remote product id are merged. A product whose summed count is
            // zero is skipped entirely, and so is never checked for sale.
            var groupedOrderItems = callCenterOrder.OrderItems.GroupBy(x => x.ProductId);
            foreach (var group in groupedOrderItems)
            {
                var orderItem = group.FirstOrDefault();
                var productId = group.Key;
                var totalCount = group.Sum(x => x.Count);
                var total = group.Sum(x => x.Total);
                if (totalCount == 0)
                    continue;
                var product = await db.Products.AsNoTracking().FirstOrDefaultAsync<Product>(x => x.ArticulId == productId);
                // An unknown remote product is reported as not in sale, not created. The
                // remote-server path creates such products instead.
                if (product == null)
                {
                    productsNotInSale.Add(productId);
                    continue;
                }
                var category = await db.ProductCategories.FirstOrDefaultAsync(x => x.Id == product.ProductCategoryId);
                // A product is reported by its own ArticulId when either its category or the
                // product itself is out of sale. A missing category row throws a
                // NullReferenceException.
                if (!category.InSale)
                {
                    productsNotInSale.Add(product.ArticulId);
                }
                else if (!product.InSale)
                {
                    productsNotInSale.Add(product.ArticulId);
                }

                var item = new TelviDor.Domain.Entities.OrderItem()
                {
                    ArticulId = orderItem.Id,
                    Count = totalCount,
                    GroupNumber = 1,
                    Price = orderItem.Price,
                    Total = total,
                    ProductId = product.Id,
                    Created = order.Created,
                    VATPercent = orderItem.VATPercent
                };
                order.OrderItems.Add(item);

            }
            // Every offending product is collected before throwing, so the caller can report them
            // all at once. Nothing has been added to the order set yet.
            if (productsNotInSale.Any())
            {
                throw new ProductNotInSaleException(productsNotInSale);
            }

            db.Orders.Add(order);
            await db.SaveChangesAsync();
            // Stock is consumed only after the order is saved, because consumption needs the
            // generated order and item ids. A failure from here on leaves the saved order in place
            // without a stock change.
            var warehouses = await readyProductConsumptionDataService
                .ConsumeReadyProductsWhenCreateOrder(order.OrderItems);
            await readyProductConsumptionDataService.SaveWhenCreatedOrder(order.Id);

            var readyProductWarehouses = warehouses.Map();

            // The new warehouse counts are pushed to the call center before synchronization is
            // queued.
            await warehouseApi.ChangeReadyProductWarehouseCount(readyProductWarehouses);

            synchronizationModelCreator.Builder
                .AddNew(MapperHelper.Map(order))
                .AddNew(order.OrderPayments.Select(x => MapperHelper.Map(x)))
                .AddDataAsNewArrayJson(order.OrderItems.Select(f => MapperHelper.Map(f)))
                .AddDataAsNewArrayJson(warehouses.Select(f => MapperHelper.Map(f)));

            if (print)
            {
                var models = await db.GenerateFromOrderItemTitleCountModel(order.OrderItems);
                // A print failure is logged and does not stop the notify, fiscal and
                // synchronization steps.
                try
                {
                    _kitchenPrintService.Print(new KitchenPrintModel()
                    {
                        Created = order.Created,
                        Models = models,
                        OrderNumber = order.OrderNumber,
                        OrderType = orderType.FromOrderTypeToString(),
                        WorkerMadeOperationName = CallCenterConstants.CallCenterCashier,
                        Comment = kitchenComment
                    });
                }
                catch (Exception ex)
                {
                    _logger.LogError($"Error while create print order and print {ex}");
                }
            }
            await NotifyOrderChangedOrCreated(db, order, order.OrderItems, kitchenComment);
            // This step runs only when tax is requested and the order has not been sent yet. A
            // missing device or a blank Url skips it silently. Failures are logged and the order
            // stays unsent.
            if (order.SendTax && !order.SendedToTax)
            {
                var regosOrderSender = scope.ServiceProvider.GetRequiredService<IRegosOrderSender>();
                try
                {
                    var orderItems = await db.OrderItems.Include(x => x.Product).Where(x => x.OrderId == order.Id).ToListAsync();
                    var regosDevice = await db.RegosDevices.AsNoTracking().FirstOrDefaultAsync(x => x.Token == this.Key);
                    if (regosDevice != null && !string.IsNullOrWhiteSpace(regosDevice.Url))
                    {
                        var ro = new RegosOrderDto()
                        {
                            Id = order.Id.ToString(),
                            ServicePercentage = order.ServicePercentage,
                            RegosVCRId = order.RegosVCRId,
                            Cashback = order.Cashback,
                            DeliverPrice = order.DeliverPrice,
                            DeliveryPriceIncluded = order.DeliveryPriceIncluded,
                            DiscountPercent = order.DiscountPercent,
                            OrderItems = orderItems,
                            OrderPayments = order.OrderPayments.ToList()
                        };
                        var getResult = await regosOrderSender.CreateOrderToRegos(new RegosModel()
                        {
                            Order = ro,
                            RegosDevice = regosDevice
                        });

                        var postData = getResult;

                        if (postData.IsSuccess)
                        {
                            order.OrderIdForVCR = order.Id.ToString();
                            order.RegosVCRId = postData.Result.RegosVCRId;
                            order.SendedToTax = true;
                            order.RegosDeviceId = regosDevice.Id;
                            // Only these four columns are marked modified, so the save writes just
                            // the fiscal fields.
                            db.Entry(order).Property(x => x.RegosVCRId).IsModified = true;
                            db.Entry(order).Property(x => x.SendedToTax).IsModified = true;
                            db.Entry(order).Property(x => x.OrderIdForVCR).IsModified = true;
                            db.Entry(order).Property(x => x.RegosDeviceId).IsModified = true;

                            await db.SaveChangesAsync();
                            synchronizationModelCreator.Builder.AddNew(MapperHelper.Map(order));
                        }
                    }
                }
                catch (ProductsDoesntContainIcpsOrBarCodeException ex)
                {
                    _logger.LogError("Error while send order to regos from callcenter {0}", ex.ToString());
                }
                catch (Exception ex)
                {
                    _logger.LogError("Error while send order to regos from callcenter {0}", ex.ToString());
                }
            }
            // All queued synchronization data is saved in one call at the end, after the fiscal
            // step has had its chance to add the updated order.
            await synchronizationModelCreator.SaveBuilded();

            var dto = new CallCenterOrderDTO()
            {
                CustomerAddress = customerAddress?.Address,
                CustomerPhoneNumber = customer.PhoneNumber,
                OrderId = order.Id,
                OrderNumber = orderNumber,
                Total = order.PayedTotal,
                ArticulId = order.ArticulId,
                Created = order.Created,
                OrderStatus = order.OrderStatus,
                OrderType = order.OrderType,
                AutoCompleteOrder = AutoCompleteOrder,
            };
            return dto;
        }
        /// <summary>
        /// Creates a call-center-side record of an order coming from the remote server. Unlike
        /// CreateOrderInner, unknown products are created on the fly, there is no in-sale check, no
        /// stock consumption, no print and no synchronization queue.
        /// </summary>
        public async Task<CallCenterOrderDTO> CreateOrderComingFromRemoteServerInner(FromCallCenterModel callCenterModel)
        {

            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            // The FromCallCenter flag is OR-ed onto the incoming type, for example
            // FromCallCenter|Deliver. SendOrderToCallCenterServer checks for that exact
            // combination.
            OrderType orderType = OrderType.FromCallCenter | callCenterModel.Order.OrderType;
            var callCenterOrder = callCenterModel.Order;
            var shift = await db.Shifts.OrderByDescending(x => x.Id).FirstOrDefaultAsync(x => x.Closed == default);

            int? shiftId = shift?.Id;
            if (!string.IsNullOrWhiteSpace(callCenterOrder.CustomerPhone))
            {
                // Phone numbers are normalized to a leading "+" before lookup, so stored customers
                // on this path always start with "+". A blank phone is left as it is.
                if (!callCenterOrder.CustomerPhone.StartsWith("+"))
                {
                    callCenterOrder.CustomerPhone = "+" + callCenterOrder.CustomerPhone;
                }
            }
            var customer = await db.Customers.FirstOrDefaultAsync(x => x.PhoneNumber == callCenterOrder.CustomerPhone);
            if (customer == null)
            {
                customer = new Customer()
                {
                    Created = System.DateTime.Now,
                    PhoneNumber = callCenterOrder.CustomerPhone
                };
                db.Customers.Add(customer);
                await db.SaveChangesAsync();
            }
            CustomerAddress customerAddress = null;
            if (!string.IsNullOrWhiteSpace(callCenterOrder.CustomerAddress))
            {
                var toLowerAddress = callCenterOrder.CustomerAddress.ToLower();
                customerAddress = await db.CustomerAddresses.AsNoTracking()
                    .FirstOrDefaultAsync(x => x.Address.ToLower() == toLowerAddress
                    && x.CustomerId == customer.Id);

                if (customerAddress == null)
                {
                    customerAddress = new CustomerAddress()
                    {
                        Address = callCenterOrder.CustomerAddress,
                        CustomerId = customer.Id,
                        Location = new Location()
                        {
                            Latitude = callCenterOrder.CustomerAddressLocation?.Latitude,
                            Longitude = callCenterOrder.CustomerAddressLocation?.Longitude
                        }
                    };
                    db.Add(customerAddress);
                    await db.SaveChangesAsync();
                }
                else if (callCenterOrder.CustomerAddressLocation != null)
                {
                    customerAddress.Location ??= new Domain.Entities.Location();
                    if (string.IsNullOrWhiteSpace(customerAddress.Location.Latitude) ||
                        string.IsNullOrWhiteSpace(customerAddress.Location.Longitude))
                    {
                        customerAddress.Location = new Domain.Entities.Location()
                        {
                            Latitude = callCenterOrder.CustomerAddressLocation?.Latitude,
                            Longitude = callCenterOrder.CustomerAddressLocation?.Longitude,
                        };
                        db.Update(customerAddress);
                    }
                }
            }

            string orderNumber = await db.GenerateOrderNumber(orderType);

            var order = new TelviDor.Domain.Entities.Order()
            {
                CustomerAddressId = customerAddress?.Id,
                CustomerId = customer.Id,
                Total = callCenterOrder.Total,
                DiscountAmount = callCenterOrder.DiscountAmount,
                DiscountPercent = callCenterOrder.DiscountPercent,
                ArticulId = callCenterOrder.Id,
                OrderType = orderType,
                OrderNumber = orderNumber,
                Created = System.DateTime.Now,
                OrderItems = new List<Domain.Entities.OrderItem>(),
                CallCenterOrderId = callCenterModel.OrderIdFromCallCenter,
                OrderStatus = OrderStatus.Received,
                TotalDiscount = HelperMethod.CalculateDiscountTotal(callCenterOrder.Total, callCenterOrder.DiscountAmount, callCenterOrder.DiscountPercent),
                ShiftId = shiftId,
                ToTheDoor = callCenterOrder.ToTheDoor,
                DeliverPrice = callCenterOrder.DeliverPrice,
            };
            // Here PayedTotal includes delivery. For example, Total 100 plus DeliverPrice 20 minus
            // TotalDiscount 10 gives 110.
            order.PayedTotal = order.Total + order.DeliverPrice - order.TotalDiscount;
            // OrderPayments is always null on a new entity, so the single payment is always set.
            order.OrderPayments ??= new List<OrderPayment>() {
                new OrderPayment()
                {
                    PaymentAmount = order.PayedTotal,
                    PaymentMethod = callCenterOrder.PaymentMethod
                }
            };

            var groupedOrderItems = callCenterOrder.OrderItems.GroupBy(x => x.ProductId);
            foreach (var group in groupedOrderItems)
            {
                var orderItem = group.FirstOrDefault();
                var productId = group.Key;
                var totalCount = group.Sum(x => x.Count);
                var total = group.Sum(x => x.Total);
                if (totalCount == 0)
                    continue;
                var product = await db.Products.AsNoTracking().FirstOrDefaultAsync<Product>(x => x.ArticulId == productId);
                if (product == null)
                {
                    var productCategory = await db.ProductCategories.FirstOrDefaultAsync(x => x.ArticulId != 0);
                    product = new Product()
                    {
                        ArticulId = productId,
                        ProductCategoryId = productCategory.Id,
                        UseInServicePercentage = true,
                        InSale = true,
                        Price = orderItem.Price,

                    };
                    db.Products.Add(product);
                    db.SaveChanges();
                }
                var item = new Domain.Entities.OrderItem()
                {
                    ArticulId = orderItem.Id,
                    Count = totalCount,
                    GroupNumber = 1,
                    Price = orderItem.Price,
                    Total = total,
                    ProductId = product.Id,
                    Created = order.Created,
                    RecipeSnapshootId = await db.GetActiveRecipeSnapshootId(product.Id),
                };
                order.OrderItems.Add(item);
            }
            db.Orders.Add(order);
            await db.SaveChangesAsync();

            await NotifyOrderChangedOrCreated(db, order, order.OrderItems, string.Empty);
            var dto = new CallCenterOrderDTO()
            {
                CustomerAddress = customerAddress?.Address,
                CustomerPhoneNumber = customer.PhoneNumber,
                OrderId = order.Id,
                OrderNumber = orderNumber,
                Total = order.PayedTotal,
                ArticulId = order.ArticulId,
                Created = order.Created,
                OrderStatus = order.OrderStatus,
                OrderType = order.OrderType,
                AutoCompleteOrder = AutoCompleteOrder
            };
            return dto;
        }
        /// <summary>
        /// Applies a call-center change to the existing order with the same call-center id, or
        /// returns null when there is none so the caller creates it instead. The order's items and
        /// payments are replaced wholesale, removed lines are recorded, stock is adjusted by the
        /// difference, and only changed lines are printed.
        /// </summary>
        public async Task<CallCenterOrderDTO> UpdateOrderInnerIfExist(FromCallCenterModel callCenterModel)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            var synchronizationModelCreator = scope.ServiceProvider.GetRequiredService<ISynchronizationModelCreator>();
            var readyProductConsumptionDataService = scope.ServiceProvider.GetRequiredService<IReadyProductConsumptionDataService>();
            var warehouseApi = scope.ServiceProvider.GetRequiredService<ICallCenterReadyProductWarehouseApiService>();
            var callCenterOrder = callCenterModel.Order;
            var existedOrder = await db.Orders.FirstOrDefaultAsync(x => x.CallCenterOrderId == callCenterModel.OrderIdFromCallCenter);
            if (existedOrder == null)
            {
                return null;
            }

            var customer = await db.Customers.FirstOrDefaultAsync(x => x.PhoneNumber == callCenterOrder.CustomerPhone);
            if (customer == null)
            {
                customer = new Customer()
                {
                    Created = System.DateTime.Now,
                    PhoneNumber = callCenterOrder.CustomerPhone
                };
                db.Customers.Add(customer);
                await db.SaveChangesAsync();
                synchronizationModelCreator.Builder
                    .AddNew(MapperHelper.Map(customer));
            }
            CustomerAddress customerAddress = null;
            if (!string.IsNullOrWhiteSpace(callCenterOrder.CustomerAddress))
            {
                var toLowerAddress = callCenterOrder.CustomerAddress.ToLower();
                customerAddress = await db.CustomerAddresses.AsNoTracking()
                    .FirstOrDefaultAsync(x => x.Address.ToLower() == toLowerAddress
                    && x.CustomerId == customer.Id);

                if (customerAddress == null)
                {
                    // A new address on update gets no Location, unlike the create paths.
                    customerAddress = new CustomerAddress()
                    {
                        Address = callCenterOrder.CustomerAddress,
                        CustomerId = customer.Id,
                        DeliveryPrice = callCenterOrder.DeliverPrice
                    };
                    db.Add(customerAddress);
                    await db.SaveChangesAsync();
                    synchronizationModelCreator.Builder.AddNew(MapperHelper.Map(customerAddress));
                }
            }

            string kitchenComment = string.Empty;
            var chequeComment = string.Empty;
            (kitchenComment, chequeComment) = HelperMethod.RetriveKitchenAndChequeComment(callCenterOrder.Comment);
            if (!string.IsNullOrWhiteSpace(kitchenComment))
            {
                var comment = new Domain.Entities.OrderComment()
                {
                    CommentType = OrderCommentType.Kitchen,
                    Content = kitchenComment,
                    Created = DateTime.Now,
                    OrderId = existedOrder.Id
                };
                db.OrderComments.Add(comment);
            }

            // The total is rebuilt from Price × Count of the incoming items and ignores their
            // Total. For example, items 2×15 and 1×40 give 70.
            var total = callCenterOrder.OrderItems.Sum(x => x.Price * (decimal)x.Count);
            existedOrder.OrderType = callCenterOrder.OrderType;
            existedOrder.CustomerId = customer.Id;
            existedOrder.CustomerAddressId = customerAddress?.Id;
            existedOrder.Comment = chequeComment;
            existedOrder.Total = total;
            // On this path the discount is calculated on the total plus delivery, while the create
            // paths calculate it on the total alone.
            existedOrder.TotalDiscount = HelperMethod.CalculateDiscountTotal(total + callCenterOrder.DeliverPrice, callCenterOrder.DiscountAmount, callCenterOrder.DiscountPercent);
            existedOrder.DiscountAmount = callCenterOrder.DiscountAmount;
            existedOrder.DiscountPercent = callCenterOrder.DiscountPercent;
            existedOrder.DeliverPrice = callCenterOrder.DeliverPrice;
            existedOrder.ToTheDoor = callCenterOrder.ToTheDoor;
            existedOrder.VATTotal = callCenterOrder.VATTotal;
            existedOrder.PayedTotal = existedOrder.Total + callCenterOrder.DeliverPrice - existedOrder.TotalDiscount;
            var ops = (await db.OrderPayments.Where(x => x.OrderId == existedOrder.Id).ToListAsync());

            foreach (var p in ops)
            {
                // Old payments are deleted and their removal is queued for sync. The new payment
                // is added below through the context.
                db.Entry(p).State = EntityState.Deleted;
                synchronizationModelCreator.Builder.Delete(MapperHelper.Map(p));
            }
            db.OrderPayments.Add(
                new OrderPayment()
                {
                    OrderId = existedOrder.Id,
                    PaymentAmount = existedOrder.PayedTotal,
                    PaymentMethod = callCenterOrder.PaymentMethod
                });

            if (AutoCompleteOrder)
            {
                existedOrder.Closed = DateTime.Now;
            }

            db.Orders.Update(existedOrder);
            synchronizationModelCreator.Builder.AddNew(MapperHelper.Map(existedOrder));

            // Old item rows are deleted through stub entities that carry only an id, so they don't
            // need to be loaded. The ids are read untracked to avoid a tracking clash with those
            // stubs.
            var ids = await db.OrderItems.AsNoTracking().Where(x => x.OrderId == existedOrder.Id).Select(x => x.Id).ToListAsync();
            foreach (var id in ids)
            {
                db.OrderItems.Remove(new TelviDor.Domain.Entities.OrderItem() { Id = id });
            }

            synchronizationModelCreator.Builder.Delete(ids.Select(x => new OrderItemSync() { Id = x }));

            var foundedProducts = new Dictionary<int, Product>();
            var productsNotInSale = new List<int>();

            var removedOrderItems = new List<Domain.Entities.OrderItem>();

            var orderItemForConsume = new List<TelviDor.Domain.Entities.OrderItem>();
            // Unlike the create path, lines are not grouped by product here. Each incoming line
            // becomes its own row. An unknown product throws at once, while out-of-sale products
            // are collected and thrown together after the loop.
            foreach (var item in callCenterOrder.OrderItems)
            {
                var product = await db.Products.AsNoTracking().FirstOrDefaultAsync<Product>(x => x.ArticulId == item.ProductId);
                if (product == null)
                {
                    _logger.LogError($"Product with id = {item.ProductId} doesnt exist");
                    throw new ProductNotInSaleException(new int[] { item.ProductId });
                }
                var category = await db.ProductCategories.FirstOrDefaultAsync(x => x.Id == product.ProductCategoryId);
                if (!category.InSale)
                {
                    productsNotInSale.Add(product.ArticulId);
                }
                else if (!product.InSale)
                {
                    productsNotInSale.Add(product.ArticulId);
                }
                // Caches the product under its remote id, so the remote-to-local id mapping for
                // printing below doesn't query the database again.
                if (!foundedProducts.ContainsKey(item.ProductId))
                {
                    foundedProducts.Add(item.ProductId, product);
                }

                var orderItem = new Domain.Entities.OrderItem()
                {
                    ArticulId = item.Id,
                    Count = item.Count,
                    GroupNumber = 1,
                    Price = item.Price,
                    Total = item.Total,
                    ProductId = product.Id,
                    Created = System.DateTime.Now,
                    OrderId = existedOrder.Id,
                    RecipeSnapshootId = await db.GetActiveRecipeSnapshootId(product.Id),
                    VATPercent = item.VATPercent
                };
                orderItemForConsume.Add(orderItem);
                db.Add(orderItem);
            }

            if (productsNotInSale.Any())
            {
                throw new ProductNotInSaleException(productsNotInSale);
            }

            List<RemovedOrderItem> rOrderItems = new();
            // RemovedOrderItems must not be null, or this loop throws. The same holds for
            // UpdatedOrderItems further down.
            foreach (var removedOrderItem in callCenterModel.RemovedOrderItems)
            {
                var product = await db.Products.AsNoTracking().FirstOrDefaultAsync<Product>(x => x.ArticulId == removedOrderItem.ProductId);
                if (product == null)
                {
                    _logger.LogError($"Product with id = {removedOrderItem.ProductId} doesnt exist");
                    throw new ProductNotInSaleException(new int[] { removedOrderItem.ProductId });
                }
                Domain.Entities.RemovedOrderItem rOrderItem = new()
                {
                    Count = removedOrderItem.Count,
                    OrderId = existedOrder.Id,
                    Price = removedOrderItem.Price,
                    ProductId = product.Id,
                    RemovedDate = DateTime.Now,
                    Total = removedOrderItem.Total,
                };
                if (!foundedProducts.ContainsKey(removedOrderItem.ProductId))
                {
                    foundedProducts.Add(removedOrderItem.ProductId, product);
                }

                removedOrderItems.Add(new Domain.Entities.OrderItem()
                {
                    Count = rOrderItem.Count,
                    OrderId = existedOrder.Id,
                    ProductId = product.Id,
                });
                // The product is attached so the printed negative line can carry it.
                removedOrderItem.Product = product;
                db.RemovedOrderItems.Add(rOrderItem);
                rOrderItems.Add(rOrderItem);
            }

            // Stock is changed by the new lines minus the removed lines. The count change is sent
            // to the call center before the local save, so a failed save leaves the remote counts
            // already changed.
            var warehouses = await readyProductConsumptionDataService
                .ConsumeReadyProductsWhenUpdateOrderComingFromCallCenter(orderItemForConsume, removedOrderItems, existedOrder.Id);
            var warehousesCount = await warehouses.Map(db);
            await warehouseApi.ChangeReadyProductWarehouseCount(warehousesCount);
            await db.SaveChangesAsync();

            synchronizationModelCreator.Builder
                .AddNew(rOrderItems.Select(f => MapperHelper.Map(f)))
                .AddNew(orderItemForConsume.Select(f => MapperHelper.Map(f)))
                .AddDataAsNewArrayJson(warehouses.Select(f => MapperHelper.Map(f)));


            // The print and notify helpers need local product ids, so the incoming remote ids are
            // overwritten in place.
            foreach (var updated in callCenterModel.UpdatedOrderItems)
            {
                if (!foundedProducts.TryGetValue(updated.ProductId, out var product))
                {
                    product = await db.Products.FirstOrDefaultAsync(x => x.ArticulId == updated.ProductId);
                }
                updated.ProductId = product.Id;
            }
            foreach (var removed in callCenterModel.RemovedOrderItems)
            {
                if (!foundedProducts.TryGetValue(removed.ProductId, out var product))
                {
                    product = await db.Products.FirstOrDefaultAsync(x => x.ArticulId == removed.ProductId);
                }
                removed.ProductId = product.Id;
            }

            // The ticket shows only new lines (Id 0, positive count) and removed lines as negative
            // amounts. For example, removing 2 of a dish prints it as -2.
            var printOrderItems = ProduceChangedOrderItems(callCenterModel.UpdatedOrderItems, callCenterModel.RemovedOrderItems);
            var models = await db.GenerateFromOrderItemTitleCountModel(printOrderItems);
            try
            {
                _kitchenPrintService.Print(new KitchenPrintModel()
                {
                    Created = existedOrder.Created,
                    Models = models,
                    OrderNumber = existedOrder.OrderNumber,
                    OrderType = existedOrder.OrderType.FromOrderTypeToString(),
                    WorkerMadeOperationName = CallCenterConstants.CallCenterCashier,
                    Comment = kitchenComment
                });
            }
            catch (Exception ex)
            {
                this._logger.LogError("Error while update order and print it " + ex.Message);
            }

            await NotifyOrderChangedOrCreated(db, existedOrder, printOrderItems, kitchenComment);

            await synchronizationModelCreator.SaveBuilded();

            var dto = new CallCenterOrderDTO()
            {
                CustomerAddress = customerAddress?.Address,
                CustomerPhoneNumber = customer.PhoneNumber,
                OrderId = existedOrder.Id,
                OrderNumber = existedOrder.OrderNumber,
                Total = existedOrder.Total,
                ArticulId = existedOrder.ArticulId,
                Created = existedOrder.Created,
                OrderStatus = existedOrder.OrderStatus,
                OrderType = existedOrder.OrderType,
                AutoCompleteOrder = AutoCompleteOrder
            };
            return dto;
        }
        /// <summary>
        /// Marks the order as waiting at the food point and broadcasts which products were missing.
        /// When the first missing product is not known locally, a placeholder product with no
        /// ArticulId is sent in SingleProduct instead.
        /// </summary>
        private async Task ProductNotInSaleInFoodPoint(RootFromCallCenterModel root)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            var order = await db.Orders.FirstOrDefaultAsync(x => x.ArticulId == root.OrderArticulId);
            if (order != null)
            {
                // Ids are stored as a comma-joined string, for example "12,40".
                order.NotEnoughInFoodPointProductsId = string.Join(",", root.Ids);
                order.OrderStatus = OrderStatus.FoodPointInWaitingStatus;
                db.Entry(order).Property(x => x.OrderStatus).IsModified = true;
                db.Entry(order).Property(x => x.NotEnoughInFoodPointProductsId).IsModified = true;
                await db.SaveChangesAsync();

                var notInSaleProduct = root.Ids.FirstOrDefault();
                var product = await db.Products.FirstOrDefaultAsync(x => x.ArticulId == notInSaleProduct);
                if (product == null)
                {
                    product = new Domain.Entities.Product()
                    {
                        InSale = true,
                        UseInServicePercentage = true
                    };
                }
                var response = new ProductsNotInSaleModel()
                {
                    OrderId = order.Id,
                    SingleProduct = product,
                    ProductsId = root.Ids,
                };
                await _commonHub.Clients.All.SendAsync("ProductNotInsale", response);
            }
        }
#endif
        /// <summary>
        /// Links a locally created order to the articul id the server assigned, writing only that
        /// column, and records the pair as sent.
        /// </summary>
        private async Task OnOrderCreatedServerResponse(int myOrderId, int articulId)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            var order = await db.Orders.FirstOrDefaultAsync(x => x.Id == myOrderId);
            if (order != null)
            {
                order.ArticulId = articulId;
                db.Entry(order).Property(x => x.ArticulId).IsModified = true;
                await db.SaveChangesAsync();
                this._callCenterSendedOrderStore.AddSendedOrder(myOrderId, articulId);
            }
        }
        private async Task OrderCompletedByCourierHandler(OrderCompletedByCourier orderCompletedByCourier)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            // The order is loaded untracked and only DeliverEnd is marked modified. That attaches
            // the order, so the save writes that single column.
            var order = await db.Orders.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == orderCompletedByCourier.OrderArticulId);
            if (order != null)
            {
                order.DeliverEnd = orderCompletedByCourier.DeliverEnd;
                db.Entry(order).Property(x => x.DeliverEnd).IsModified = true;

                var address = await db.CustomerAddresses.AsNoTracking().FirstOrDefaultAsync(x => x.Id == order.CustomerAddressId);
                if (address != null)
                {
                    // Courier coordinates fill a missing location, and replace a stored one only
                    // when UpdateLocation is set. The address is updated either way, even when its
                    // location did not change.
                    address.Location ??= new Domain.Entities.Location();
                    if (string.IsNullOrWhiteSpace(address.Location.Latitude) || string.IsNullOrWhiteSpace(address.Location.Longitude))
                    {
                        address.Location = new Domain.Entities.Location()
                        {
                            Latitude = orderCompletedByCourier.Latitude,
                            Longitude = orderCompletedByCourier.Longitude
                        };
                    }
                    else if (orderCompletedByCourier.UpdateLocation)
                    {
                        address.Location = new Domain.Entities.Location()
                        {
                            Latitude = orderCompletedByCourier.Latitude,
                            Longitude = orderCompletedByCourier.Longitude
                        };
                    }
                    db.Update(address);
                }

                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Relays to screens that a food point accepted a call-center order, with that food point's
        /// own order number.
        /// </summary>
        private async Task AcceptedFromFoodPointHandler(AcceptedFromFoodPoint acceptedFromFoodPoint)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            var order = await db.Orders
                .Include(x => x.CustomerAddress)
                .Include(x => x.Customer)
                .FirstOrDefaultAsync(x => x.ArticulId == acceptedFromFoodPoint.OrderId);
            if (order != null)
            {
                await _commonHub.Clients.All.SendAsync("OrderCreatedInFoodPoint", new OrderCreatedByFoodPoint()
                {
                    CustomerAddress = order?.CustomerAddress?.Address,
                    CustomerPhoneNumber = order?.Customer?.PhoneNumber,
                    FoodPointId = order.FoodPointId,
                    FoodPointOrderNumber = acceptedFromFoodPoint.OrderNumber,
                    OrderArticulId = acceptedFromFoodPoint.OrderId,
                    OrderId = order.Id
                });
            }
        }
        public void SendOrderClosedState(int orderId)
        {
            var outputJson = JsonConvert.SerializeObject(
                    new
                    {
                        OrderId = orderId,
                        Org = CallCenterConstants.FoodPoint,
                        OrderStatus = CallCenterConstants.Completed
                    });

            _webSocketClientProvider.SendMessage(outputJson);
        }
        public void SendOrderOnTheWayState(int orderId)
        {
            var outputJson = JsonConvert.SerializeObject(
                    new
                    {
                        OrderId = orderId,
                        Org = CallCenterConstants.FoodPoint,
                        OrderStatus = CallCenterConstants.OnTheWay
                    });

            _webSocketClientProvider.SendMessage(outputJson);
        }
        /// <summary>
        /// Builds the lines for a change ticket. New lines (Id still 0 and count above 0) are
        /// passed through, and removed lines are negated. Zero or negative counts are dropped. Runs
        /// lazily, so enumerating it twice gives two separate copies.
        /// </summary>
        private static IEnumerable<Domain.Entities.OrderItem> ProduceChangedOrderItems(IEnumerable<Domain.Entities.OrderItem> orderItems, IEnumerable<Domain.Entities.OrderItem> removedOrderItems)
        {
            foreach (var orderItem in orderItems)
            {
                if (orderItem.Id == default && orderItem.Count > 0)
                {
                    yield return new Domain.Entities.OrderItem()
                    {
                        Product = orderItem.Product,
                        Count = orderItem.Count,
                        ProductId = orderItem.ProductId,
                        Total = orderItem.Total
                    };
                }
            }
            foreach (var removedOrderItem in removedOrderItems)
            {
                if (removedOrderItem.Count > 0)
                {

                    yield return new Domain.Entities.OrderItem()
                    {
                        Product = removedOrderItem.Product,
                        Count = removedOrderItem.Count * -1,
                        ProductId = removedOrderItem.ProductId,
                        Total = removedOrderItem.Total * -1
                    };
                }
            }
        }
#if false // NotifyOrderChangedOrCreated: OrderedProductDto/Product of another version (ProductGroupId, OrderItems); only the old order paths left out above call it (CallCenterOrderReciever notifies screens)
        /// <summary>
        /// Pushes the full item list of the order plus the changed lines to all screens. Each line
        /// looks up its product by local id, so a missing product throws a NullReferenceException.
        /// </summary>
        private async Task NotifyOrderChangedOrCreated(TelviDorDbContext dbContext, Domain.Entities.Order order, IEnumerable<Domain.Entities.OrderItem> changedOrderItems, string kitchenComment)
        {
            var orderedProduct = new OrderedProductDto()
            {
                Created = order.Created,
                OrderId = order.Id,
                OrderNumber = order.OrderNumber,
                Total = order.Total,
                KitchenComment = kitchenComment
            };

            List<OrderedProductItemDto> items = new List<OrderedProductItemDto>();
            List<OrderedProductItemDto> changed = new List<OrderedProductItemDto>();
            foreach (var orderItem in order.OrderItems)
            {
                var item = orderItem as Domain.Entities.OrderItem;
                var product = await dbContext.Products.FindAsync(item.ProductId);
                var ordererProductItem = new OrderedProductItemDto()
                {
                    Count = item.Count,
                    Created = item.Created,
                    OrderId = item.OrderId,
                    OrderItemId = item.Id,
                    ProductId = item.ProductId,
                    ProductTitle = product.Title,
                    ProductGroupId = product.ProductGroupId,
                    State = item.OrderItemState
                };
                items.Add(ordererProductItem);
            }
            foreach (var changedItem in changedOrderItems)
            {
                var item = changedItem as Domain.Entities.OrderItem;
                var product = await dbContext.Products.FindAsync(item.ProductId);
                var ordererProductItem = new OrderedProductItemDto()
                {
                    Count = item.Count,
                    Created = item.Created,
                    OrderId = item.OrderId,
                    OrderItemId = item.Id,
                    ProductId = item.ProductId,
                    ProductTitle = product.Title,
                    ProductGroupId = product.ProductGroupId,
                    State = item.OrderItemState
                };
                changed.Add(ordererProductItem);
            }
            orderedProduct.OrderItems = items;
            orderedProduct.ChangedOrderItems = changed;
            await _commonHub.Clients.All.SendAsync("OrderCreatedOrUpdated", orderedProduct);
        }
#endif

        /// <summary>
        /// Returns false on any ping error, a timeout or an unresolved host. The exceptions are
        /// swallowed on purpose, so a missing connection never throws. The options built here are
        /// not passed to Send.
        /// </summary>
        protected bool CheckConnectivity()
        {
            var pinged = false;
            try
            {
                var ping = new Ping();

                PingOptions pingOptions = new PingOptions();
                pingOptions.DontFragment = true;

                if (!string.IsNullOrEmpty(this._addressForPing))
                {
                    PingReply result = ping.Send(this._addressForPing);
                    pinged = result.Status == IPStatus.Success;
                }
            }
            catch (Exception) { }

            return pinged;
        }
    }
}
