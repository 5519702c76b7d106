/*
 * Drives the server's call-centre, menu, courier, device and sync code through its controllers,
 * handlers and services. Each test seeds rows with fixture helpers, makes the call, and reads the
 * database back through short-lived Db queries. Where the server must reach the cloud, a Cloud is
 * created before the call and disposed by await using, so its answers hold only for that test
 * body. Its Requests list shows each path and JSON body the server sent. Products get random
 * articuls and orders random external ids, so rows left by other tests in the shared "server"
 * collection are unlikely to match the queries. Tuples let one assertion check several fields at
 * once.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Services;
using TelviDor.Infrastructure.Exceptions;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Tests.Application;
using TelviDor.WebApi.Controllers;
using TelviDor.WebApi.HostedServices;
using TelviDor.WebApi.Middlewares;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.SynchronizationServer;
using Websocket.Client;
using Xunit;

namespace TelviDor.Tests.Server
{
    // Call-centre and food-point orders, the cloud's call-centre order, menu and courier routes, Regos
    // devices. Where the server asks the synchronization cloud, a listener of the test answers
    // in the cloud's shapes (SynchronizationOption:Url points at it for the test, and back after).
    [Collection("server")]
    public class CallCenterTests(ServerFixture fixture)
    {
        /// <summary>
        /// Shorthand for the fixture's provider. Rows added through it stay after each test, which
        /// is why every lookup filters by ids the test itself made.
        /// </summary>
        private IServiceProvider Services => fixture.Services;

        /// <summary>
        /// Casts the result to ObjectResult and its Value to T, throwing InvalidCastException if
        /// either cast fails. Callers first pin the result type with Assert.IsType so a wrong
        /// answer fails there with a clearer message.
        /// </summary>
        private static T Value<T>(IActionResult result) => (T)((ObjectResult)result).Value;

        // A food point's order pushed over the call-centre websocket is created like the sync hub's orders: lines of
        // 2 x 12000, 10% off, delivery 8000, paid in cash; it keeps the call centre's id. The middleware asks for the
        // subscription on every request, and the message is still handled by one subscriber.
        [Fact]
        public async Task WebsocketOrder_BecomesALocalOrder_SubscribedOnceHoweverManyRequests()
        {
            var middleware = Services.GetRequiredService<CallCenterActivationMiddleware>();
            // Keeps the middleware's Activate flag and forces it on for the three requests. It is
            // restored afterwards so later tests see the value they started with.
            var activate = middleware.Activate;
            middleware.Activate = true;
            // If each request added a subscriber, the invocation list checked below would hold
            // three entries rather than one.
            for (var i = 0; i < 3; i++)
                await middleware.InvokeAsync(new DefaultHttpContext(), _ => Task.CompletedTask);
            middleware.Activate = activate;
            var provider = Services.GetRequiredService<WebSocketClientProvider>();
            // A field-like event stores its delegate in a private instance field of the same name.
            // Reading that field by reflection lets the test count the subscribed handlers.
            var handlers = (Delegate)typeof(WebSocketClientProvider).GetField(nameof(WebSocketClientProvider.OnMessageReceivedEvent), BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(provider);
            Assert.Single(handlers!.GetInvocationList());

            var product = await Services.AddProduct(12000m);
            var articul = Random.Shared.Next(100000, 900000);
            // The food point's message names products by articul, so the new product gets a random
            // articul that the message can refer to.
            await Services.Db(db => db.Products.Where(t => t.Id == product.Id).ExecuteUpdateAsync(t => t.SetProperty(p => p.ArticulId, articul)));
            var callCenterId = Random.Shared.Next(100000, 900000);
            // The handler is called directly with a text frame, as the websocket client would call
            // it, with no live socket. The order need not exist when the call returns, hence the
            // polling below.
            provider.OnMessageReceivedHandler(ResponseMessage.TextMessage(JsonConvert.SerializeObject(new
            {
                org_type = "food_point", call_center_order_id = callCenterId,
                order = new[] { new { id = callCenterId, customer_phone = "+99890" + callCenterId, customer_address = "Olmazor 3", order_type = "deliver", payment_method = "cash", delivery_price = 8000, discount_percent = 10 } },
                order_items = new[] { new { product_id = articul, price = 12000, count = 2, total = 24000 } }
            })));

            Order order = null;
            // Tries up to 100 times, about ten seconds in all. The delay sits in the loop's
            // iterator, so it also runs once after the query that finds the order.
            for (var i = 0; i < 100 && order == null; i++, await Task.Delay(100))
                order = await Services.Db(db => db.Orders.Include(t => t.OrderItems).Include(t => t.OrderPayments).ThenInclude(t => t.PaymentMethod).Include(t => t.Customer)
                    .FirstOrDefaultAsync(t => t.ArticulId == callCenterId));
            Assert.NotNull(order);
            Assert.Equal((callCenterId, OrderType.Delivery, "+99890" + callCenterId), (order.OnlineOrderId, order.OrderType, order.Customer.PhoneNumber));
            // 2 x 12000 = 24000 for the items, and 10% of that is 2400 off. Adding 8000 delivery
            // gives 24000 - 2400 + 8000 = 29600.
            Assert.Equal((24000m, 2400m, 8000m, 29600m), (order.ItemTotal, order.TotalDiscount, order.DeliverPrice, order.Total));
            Assert.Equal((product.Id, 2m), (order.OrderItems.Single().ProductId, order.OrderItems.Single().Count));
            // The single payment is the cash method for the full 29600, matching payment_method
            // "cash" in the message.
            Assert.Equal((AppData.Cash, 29600m), (order.OrderPayments.Single().PaymentMethod.GuidId, order.OrderPayments.Single().PaymentAmount));
        }

        // The desktop closes a call-centre order it holds; an id the server does not hold is refused.
        [Fact]
        public async Task CloseCallCenterOrder_ClosesAHeldOrder_AndRefusesAnUnknownId()
        {
            // The worker needs an open shift; the closed order is expected to carry both this
            // worker and this shift.
            var (workerId, shiftId) = await Services.OpenShiftOfNewWorker();
            var order = await Services.Add(new Order { OrderType = OrderType.CallCenter, Created = DateTime.Now, OrderNumber = "cc-close" });

            Assert.IsType<OkObjectResult>(await fixture.Call<CallCenterOrderController, IActionResult>(c => c.CloseCallCenterOrder(order.Id), workerId));
            var closed = await Services.Db(db => db.Orders.AsNoTracking().FirstAsync(t => t.Id == order.Id));
            Assert.Equal((OrderStatus.Completed, workerId, shiftId), (closed.OrderStatus, closed.WorkerCloseId, closed.WorkerShiftId));
            // Closed must have been set, so it no longer equals the default DateTime.MinValue.
            Assert.NotEqual(DateTime.MinValue, closed.Closed);

            // No seeded order has the id int.MaxValue, so the controller answers BadRequest with
            // the EntityNotFound code.
            var unknown = await fixture.Call<CallCenterOrderController, IActionResult>(c => c.CloseCallCenterOrder(int.MaxValue), workerId);
            Assert.Equal(Constants.EntityNotFound, Value<Result>(Assert.IsType<BadRequestObjectResult>(unknown)).ErrorCode);
        }

        // The call centre's order goes to the cloud with the product's articul; the id the cloud answers becomes the
        // order's ArticulId and its outbox row.
        [Fact]
        public async Task CreateCallCenterOrder_IsNumberedByTheCloud()
        {
            var (workerId, _) = await Services.OpenShiftOfNewWorker();
            var product = await Services.AddProduct(100m);
            var articul = Random.Shared.Next(100000, 900000);
            await Services.Db(db => db.Products.Where(t => t.Id == product.Id).ExecuteUpdateAsync(t => t.SetProperty(p => p.ArticulId, articul)));
            // The cloud answers an OrderId of 70000 plus the PayedTotal it received. The stored id
            // therefore shows which total was sent: paying 200 gives 70200.
            await using var cloud = new Cloud(Services, (path, body) => path == "/api/v2/call-center-order"
                ? new { Success = true, Value = new { OrderId = 70000 + (int)(decimal)body["PayedTotal"] } } : null);

            // Looks up the cash method's id. The payment of 200 covers 2 x 100.
            var cash = await Services.MethodId(AppData.Cash);
            var result = await fixture.Call<CallCenterOrderController, IActionResult>(c => c.CreateCallCenterOrder(new CompleteCallCenterOrderDto
            {
                IdempotencyId = Guid.NewGuid().ToString(), FoodPointId = 5, OrderType = OrderType.CallCenter, DeliveryPriceIncluded = true,
                CustomerOrderDto = new CustomerOrderDto { CustomerPhoneNumber = "+998907770001", CustomerAddress = "Mirobod 1" },
                OrderItems = new[] { AppData.Item(product, 2) },
                OrderPayments = new[] { AppData.Pay(cash, 200m) }
            }), workerId);

            var orderId = Value<Result<OrderDtoResponse>>(Assert.IsType<OkObjectResult>(result)).Value.OrderId;
            // Assert.Single also checks that creating the order made exactly one request to this
            // cloud.
            var (path, sent) = Assert.Single(cloud.Requests);
            Assert.Equal(200m, (decimal)sent["PayedTotal"]);
            // The cloud receives the product's articul, not its local id.
            Assert.Equal(articul, (int)sent["OrderItems"]![0]!["ProductId"]);
            var order = await Services.Db(db => db.Orders.AsNoTracking().FirstAsync(t => t.Id == orderId));
            // 70200 comes from the cloud's answer and 5 from the dto's FoodPointId.
            Assert.Equal((70200, 5), (order.ArticulId, order.FoodPointId));
            Assert.True(await Services.Db(db => db.CallCenterOrdersOutbox.AnyAsync(t => t.OrderId == orderId && t.WebEvnovikOrderId == 70200)));
        }

        // The cloud's menu (an object of categories and products) becomes local categories and products, also beside
        // local warehouses (ArticulId 0) and a local product without SyncId.
        [Fact]
        public async Task UpdateCategoriesAndProducts_TakesTheCloudsMenu()
        {
            // Local warehouses and a product without a SyncId exist before the import, so it runs
            // beside rows the cloud's menu does not name.
            await Services.Add(new Warehouse { Title = "Local 1" });
            await Services.Add(new Warehouse { Title = "Local 2" });
            await Services.AddProduct(1m);
            // The cloud category and product share one random id. Their SyncIds are fresh Guids,
            // so the stored product can be found by its SyncId.
            var (category, product, id) = (Guid.NewGuid(), Guid.NewGuid(), Random.Shared.Next(100000, 900000));
            await using var cloud = new Cloud(Services, (path, _) => path == "/api/v1/category/v2" ? new
            {
                Categories = new[] { new { Id = id, SyncId = category, Title = "Cloud drinks", InSale = true } },
                Products = new[] { new { Id = id, SyncId = product, Title = "Cloud cola", Price = 12000, InSale = true, ProductCategorySyncId = category, PrintersId = Array.Empty<Guid>() } },
                Printers = Array.Empty<object>(), FavouriteProducts = Array.Empty<object>()
            } : null);

            // The request body is empty; the menu comes from the cloud's answer at
            // /api/v1/category/v2.
            var result = await fixture.Call<CallCenterItemController, IActionResult>(c => c.UpdateCallCenterCategoriesAndProducts(new CategoryAndProductSync()), 0);

            Assert.IsType<OkObjectResult>(result);
            var stored = await Services.Db(db => db.Products.Include(t => t.ProductCategory).AsNoTracking().FirstAsync(t => t.SyncId == product));
            // Title and price are the cloud's. The category link is resolved through the product's
            // ProductCategorySyncId.
            Assert.Equal(("Cloud cola", 12000m, category), (stored.Title, stored.Price, stored.ProductCategory.SyncId));
        }

        // Yumio and Noor quote the address the desktop gives (what ApiClient.EvaluateYumioOrder/EvaluateNoorOrder
        // send); the price is the courier's.
        [Fact]
        public async Task YumioAndNoorEvaluate_QuoteTheAddressGiven()
        {
            // Each courier reply is built from the address it received, as latitude x 1000, so the
            // quote shows which coordinates were sent. The first route reads latitude as a string
            // parsed with the invariant culture; the second reads it as a number.
            await using var cloud = new Cloud(Services, (path, body) => path switch
            {
                "/api/v1/desktop/yumio/evaluate" => new { Value = new { DeliveringPrice = decimal.Parse((string)body["AddressTo"]!["latitude"]!, System.Globalization.CultureInfo.InvariantCulture) * 1000 } },
                "/api/v1/desktop/noor/evaluate" => new { Success = true, Value = new { TotalDeliveryPrice = (decimal)body["DeliveryAddress"]!["Latitude"]! * 1000, OrderDistance = 7084 } },
                _ => null
            });

            var yumio = await fixture.Call<YumioController, IActionResult>(c => c.Evaluate(new YumioEvaluateRequestDto { CustomerAddress = "Chilonzor 9", Latitude = "41.25", Longitude = "69.2" }, default), 0);
            // Latitude "41.25" gives 41.25 x 1000 = 41250.
            Assert.Equal(41250m, Value<Result<DeliveryEvaluationResponse>>(Assert.IsType<OkObjectResult>(yumio)).Value.TotalDeliveryPrice);

            var noor = await fixture.Call<NoorController, IActionResult>(c => c.Evaluate(new NoorEvaluateRequestDto
            {
                AddressData = new NoorEvalRequestAddress { Address = "Yunusobod 4", Latitude = 41.5, Longitude = 69.3 },
                DeliveryAggregator = new DeliveryAggregatorDto(TelviDor.Domain.Enumerations.DeliveryAggregatorType.Noor, true, "door 2", null, "cash")
            }), 0);
            var quote = Value<Result<NoorEvaluationResponse>>(Assert.IsType<OkObjectResult>(noor)).Value;
            // Latitude 41.5 gives 41.5 x 1000 = 41500; the distance 7084 is passed through from
            // the reply unchanged.
            Assert.Equal((41500m, 7084), (quote.TotalDeliveryPrice, quote.OrderDistance));
            var sent = cloud.Requests.Single(t => t.Path == "/api/v1/desktop/noor/evaluate").Body;
            // Checks the sent body field by field. Address and longitude come from AddressData;
            // the comment and the paid flag come from the aggregator dto's arguments.
            Assert.Equal(("Yunusobod 4", 69.3, "door 2", true), ((string)sent["DeliveryAddress"]!["Address"], (double)sent["DeliveryAddress"]!["Longitude"], (string)sent["CommentToDestination"], (bool)sent["DeliveryOption"]!["ProductPaid"]));
        }

        // A Yumio cancel (what ApiClient.CancelYumio sends) that the courier service refuses in its reply is refused,
        // and the order keeps its delivery.
        [Fact]
        public async Task YumioCancel_RefusedInTheReply_KeepsTheDelivery()
        {
            // The cancel reply carries only an Error and an ErrorCode, with no Success field;
            // every other path gets null.
            await using var cloud = new Cloud(Services, (path, _) => path == "/api/v1/desktop/yumio/cancel" ? new { Error = "courier on the way", ErrorCode = 7 } : null);
            var order = await Services.Add(new Order
            {
                OrderType = OrderType.Delivery, Created = DateTime.Now, OrderNumber = "yumio-cancel", OnlineOrderId = Random.Shared.Next(100000, 900000),
                DeliveryDetail = new DeliveryDetail { AggregatorType = TelviDor.Domain.Enumerations.DeliveryAggregatorType.Yumio, Stage = 2 }
            });

            // The cancel is answered with BadRequest.
            Assert.IsType<BadRequestObjectResult>(await fixture.Call<YumioController, IActionResult>(c => c.Cancel(order.Id, default), 0));
            // The order's DeliveryDetail row still exists after the refused cancel.
            Assert.True(await Services.Db(db => db.DeliveryDetails.AnyAsync(t => t.OrderId == order.Id)));
        }

        // The desktop registers a Regos device by token and IP address, changes it, and reads it back.
        [Fact]
        public async Task RegosDevice_CreateOrUpdate_ThenGet()
        {
            var token = Guid.NewGuid().ToString();
            // CreateOrUpdate answers a bare OkResult. The device is then read back by its token
            // and IP address.
            Assert.IsType<OkResult>(await fixture.Call<RegosDeviceController, IActionResult>(c => c.CreateOrUpdate(new RegosDevice { Title = "Kassa 1", Token = token, IpAddress = "10.0.0.7", Url = "http://127.0.0.1:5080/vcr/regos" }), 0));
            var created = await fixture.Call<RegosDeviceController, RegosDevice>(c => c.GetRegosDevice(token, "10.0.0.7"), 0);
            // The read entity is changed and sent back with the Id it was read with. The read
            // below expects that same Id together with the new title.
            created.Title = "Kassa 2";
            Assert.IsType<OkResult>(await fixture.Call<RegosDeviceController, IActionResult>(c => c.CreateOrUpdate(created), 0));

            var read = await fixture.Call<RegosDeviceController, RegosDevice>(c => c.GetRegosDevice(token, "10.0.0.7"), 0);
            Assert.Equal((created.Id, "Kassa 2", "http://127.0.0.1:5080/vcr/regos"), (read.Id, read.Title, read.Url));
            // The same token with another IP address returns null, so a lookup needs both to
            // match.
            Assert.Null(await fixture.Call<RegosDeviceController, RegosDevice>(c => c.GetRegosDevice(token, "10.0.0.8"), 0));
        }

        // The push sends a registered terminal and everything queued after it; the terminal is marked sent.
        [Fact]
        public async Task SendAllStoredData_SendsARegisteredTerminal()
        {
            var token = Guid.NewGuid().ToString();
            // A fresh token makes the terminal's row easy to find after the push.
            await fixture.Call<TerminalController, IActionResult>(c => c.RegisterOrUpdate(new TerminalInfoDto { Token = token, OSName = "Windows 11" }));
            // Inventory sheets other tests leave without a warehouse cannot be mapped for the cloud; they are set aside.
            await Services.Db(db => db.InventoryWriteoffs.Where(t => t.WarehouseId == null).ExecuteUpdateAsync(s => s.SetProperty(t => t.NeedSync, false)));
            // Every cloud path answers { Id = 0 }, and the test expects the whole push to succeed
            // on that answer. The block disposes the cloud before the terminal row is read.
            await using (new Cloud(Services, (_, _) => new { Id = 0 }))
            {
                // The sender is resolved from its own scope, which is disposed with the block.
                using var scope = fixture.CreateScope();
                Assert.True((await scope.ServiceProvider.GetRequiredService<ISynchronizationSender>().SendAllStoredData()).IsSuccess);
            }
            // NeedSync read as false shows the terminal was counted as sent.
            Assert.False(await Services.Db(db => db.Terminals.Where(t => t.Token == token).Select(t => t.NeedSync).SingleAsync()));
        }

        // A call-centre update of an order whose line is in group 1 (2 x 5000 sent again as two lines of 1) puts the
        // lines it adds into group 2.
        [Fact]
        public async Task FoodPointUpdate_PutsTheAddedLinesIntoTheNextGroup()
        {
            var product = await Services.AddProduct(5000m);
            var articul = Random.Shared.Next(100000, 900000);
            await Services.Db(db => db.Products.Where(t => t.Id == product.Id).ExecuteUpdateAsync(t => t.SetProperty(p => p.ArticulId, articul)));
            var id = Random.Shared.Next(100000, 900000);
            // Sent(1) is one line of 2 x 5000 = 10000. Sent(2) is two lines of 1 x 5000 each (2 /
            // 2 and 10000 / 2 in integer division), so both messages keep the total of 10000.
            TelviDor.WebApi.Models.OrderFromCallCenter Sent(int lines) => new()
            {
                Id = id, IdempotencyId = Guid.NewGuid().ToString(), OrderType = OrderType.Delivery, PhoneNumber = "+99891" + id, Total = 10000, PayedTotal = 10000,
                OrderItems = Enumerable.Range(0, lines).Select(_ => new TelviDor.Synchronization.Api.Contracts.Models.CallCenterOrderItem { ProductId = articul, Price = 5000, Count = 2 / lines, Total = 10000 / lines }).ToList(),
                OrderPayments = new List<TelviDor.Synchronization.Api.Contracts.Models.CallCenterOrderPayment>()
            };

            // The first pass creates the order and the second updates it, each in its own scope so
            // the handler gets fresh scoped services.
            foreach (var (lines, update) in new[] { (1, false), (2, true) })
            {
                using var scope = fixture.CreateScope();
                var handler = scope.ServiceProvider.GetRequiredService<TelviDor.WebApi.Services.FoodPoint.ICallCenterOrderHandler>();
                var result = update ? await handler.UpdateOrder(Sent(lines)) : await handler.CreateOrder(Sent(lines));
                // On failure the assertion message shows the result's error code and text.
                Assert.True(result.IsSuccess, $"{result.ErrorCode} {result.Message}");
            }

            // Lines are found by the order's OnlineOrderId, the id both messages carried.
            var groups = await Services.Db(db => db.OrderItems.Where(t => t.Order.OnlineOrderId == id).Select(t => t.GroupNumber).ToListAsync());
            Assert.Equal(new[] { 2, 2 }, groups);
        }

        // An update the cloud refuses is rolled back; sent again under the same idempotency id once the cloud takes it,
        // the order carries the added line.
        [Fact]
        public async Task UpdateCallCenterOrder_RetriedAfterTheCloudRefusedIt_KeepsTheUpdate()
        {
            var (workerId, _) = await Services.OpenShiftOfNewWorker();
            var product = await Services.AddProduct(100m);
            var articul = Random.Shared.Next(100000, 900000);
            await Services.Db(db => db.Products.Where(t => t.Id == product.Id).ExecuteUpdateAsync(t => t.SetProperty(p => p.ArticulId, articul)));
            // The cloud handler captures refuse, so setting it to false later changes the answers
            // of the same listener.
            var refuse = true;
            // Creation, on the exact path, always succeeds. Any other call-centre path fails while
            // refuse is true, and paths outside call-centre orders get null.
            await using var cloud = new Cloud(Services, (path, _) => !path.StartsWith("/api/v2/call-center-order") ? null
                : refuse && path != "/api/v2/call-center-order" ? new { Success = false } : new { Success = true, Value = new { OrderId = 80000 + Random.Shared.Next(10000) } });
            var created = await fixture.Call<CallCenterOrderController, IActionResult>(c => c.CreateCallCenterOrder(new CompleteCallCenterOrderDto
            {
                IdempotencyId = Guid.NewGuid().ToString(), FoodPointId = 5, OrderType = OrderType.CallCenter, DeliveryPriceIncluded = true,
                CustomerOrderDto = new CustomerOrderDto { CustomerPhoneNumber = "+998907770002", CustomerAddress = "Mirobod 2" },
                OrderItems = new[] { AppData.Item(product, 1) }
            }), workerId);
            var orderId = Value<Result<OrderDtoResponse>>(Assert.IsType<OkObjectResult>(created)).Value.OrderId;
            var stored = await Services.Db(db => db.OrderItems.AsNoTracking().SingleAsync(t => t.OrderId == orderId));
            // kept points at the stored line through OrderItemId. The update therefore keeps that
            // line and adds a new line of 2.
            var kept = AppData.Item(product, 1);
            kept.OrderItemId = stored.Id;
            var update = new CompleteCallCenterOrderDto
            {
                IdempotencyId = Guid.NewGuid().ToString(), OrderId = orderId, FoodPointId = 5, OrderType = OrderType.CallCenter, DeliveryPriceIncluded = true,
                CustomerOrderDto = new CustomerOrderDto { CustomerPhoneNumber = "+998907770002", CustomerAddress = "Mirobod 2" },
                OrderItems = new[] { kept, AppData.Item(product, 2) }
            };

            // The refused update leaves the order with only its one original line, so nothing
            // local was kept.
            Assert.IsType<BadRequestObjectResult>(await fixture.Call<CallCenterOrderController, IActionResult>(c => c.UpdateCallCenterOrder(update), workerId));
            Assert.Single(await Services.Db(db => db.OrderItems.Where(t => t.OrderId == orderId).ToListAsync()));
            refuse = false;
            // The same update object, and so the same IdempotencyId, is sent again and is now
            // taken.
            Assert.IsType<OkObjectResult>(await fixture.Call<CallCenterOrderController, IActionResult>(c => c.UpdateCallCenterOrder(update), workerId));

            var order = await Services.Db(db => db.Orders.AsNoTracking().Include(t => t.OrderItems).FirstAsync(t => t.Id == orderId));
            // 1 + 2 = 3 items at 100 each gives an item total of 300.
            Assert.Equal((3m, 300m), (order.OrderItems.Sum(t => t.Count), order.ItemTotal));
        }

        // A call-centre edit of a held order with ready stock: a product new to the order joins the order's ready-stock
        // record beside the product it held; an edit taking more than the stock is refused, naming the short product.
        [Fact]
        public async Task CallCenterEdit_ReadyStock_ANewProductJoinsTheRecord_AndAShortageNamesTheProduct()
        {
            // Both products get a ready stock of 5.
            var (held, added) = (await Services.AddProduct(10m), await Services.AddProduct(20m));
            foreach (var product in new[] { added, held })
                await Services.Add(new ReadyProductWarehouse { ProductId = product.Id, Remainder = 5m, IsActive = true, LastUpdated = DateTime.Now });
            // The order holds 2 of held, and its ready-stock outcome records the same 2.
            var order = await Services.CreateOrder(new CreateOrderDto { WorkerId = await Services.AdminId(), OrderType = OrderType.TakeAway, OrderItems = new[] { AppData.Item(held, 2) } });
            await Services.Add(new ReadyProductOutCome { OrderId = order.OrderId, Created = DateTime.Now, ReadyProductOutComeItems = new List<ReadyProductOutComeItem> { new() { ProductId = held.Id, Count = 2m } } });
            // Edit sends held unchanged at 2 and added at the given count, with an empty list of
            // removed lines.
            Task<IEnumerable<ReadyProductWarehouse>> Edit(decimal addedCount) => Services.Use<IReadyProductConsumptionDataService, IEnumerable<ReadyProductWarehouse>>(s => s.ConsumeReadyProductsWhenUpdateOrderComingFromCallCenter(
                new[] { new OrderItem { OrderId = order.OrderId, ProductId = held.Id, Count = 2m }, new OrderItem { OrderId = order.OrderId, ProductId = added.Id, Count = addedCount } }, new List<OrderItem>(), order.OrderId));

            // 1 of added fits within its stock of 5.
            await Edit(1m);
            var record = await Services.Db(db => db.ReadyProductOutComes.Where(t => t.OrderId == order.OrderId).SelectMany(t => t.ReadyProductOutComeItems)
                .OrderBy(t => t.ProductId).Select(t => new { t.ProductId, t.Count }).ToListAsync());
            // The query sorts by ProductId, so the comparison does not depend on the order rows
            // come back in.
            Assert.Equal(new[] { (held.Id, 2m), (added.Id, 1m) }, record.Select(t => (t.ProductId, t.Count)));

            // 10 of added is more than its stock of 5. The exception carries added's id as the
            // short product.
            var shortage = await Assert.ThrowsAsync<NotEnoughReadyProductInWarehouseException>(() => Edit(10m));
            Assert.Equal(added.Id, shortage.ProductId);
        }
    }
}
