/*
 * Applies order status changes that arrive over the websocket to the database and then announces
 * them to every CommonHub SignalR client. Each public method wraps a private worker in a try/catch
 * that only logs the exception message, so callers never see failures. A worker opens its own
 * service scope and DbContext, loads the order by id, updates one property, saves, and only then
 * broadcasts. An unknown id leaves the database untouched and sends nothing.
 */
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.WebSocket.Handlers
{
    public class WebsocketFoodPointOrderStatusChangedMessageHandler : IWebsocketFoodPointOrderStatusChangedMessageHandler
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<WebsocketFoodPointOrderStatusChangedMessageHandler> _logger;
        private readonly IHubContext<CommonHub> _commonHub;

        public WebsocketFoodPointOrderStatusChangedMessageHandler(IServiceScopeFactory serviceScopeFactory, ILogger<WebsocketFoodPointOrderStatusChangedMessageHandler> logger, IHubContext<CommonHub> commonHub)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _logger = logger;
            _commonHub = commonHub;
        }

        public async Task FoodPointOrderHasBeenClosed(int orderId)
        {
            try
            {
                await FoodPointClosedOrderInner(orderId);
            }
            catch (Exception e)
            {
                _logger.LogError("Error while FoodPointClosedOrder {0}", e.Message);
            }
        }

        private async Task FoodPointClosedOrderInner(int orderId)
        {
            using var scope = _serviceScopeFactory.CreateScope();

            // The context is disposed with the scope at the end of the call, so each operation has
            // its own tracking state.
            await using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            var order = await db.Orders.FirstOrDefaultAsync(x => x.Id == orderId);

            if (order != null)
            {
                // Uses the server's local time, not UTC.
                order.Closed = DateTime.Now;
                // Marks the property modified explicitly, so it is written even when the new value
                // equals the stored one.
                db.Entry(order).Property(x => x.Closed).IsModified = true;
                await db.SaveChangesAsync();

                // Sent only after SaveChangesAsync succeeds; if saving throws, the exception goes
                // to the catch in FoodPointOrderHasBeenClosed and no client is notified.
                await _commonHub.Clients.All.SendAsync("FoodPointClosedOrder",new Shared.Models.OrderFromFoodPointClosed
                {
                    OrderId = orderId
                });
            }
        }

        public async Task FoodPointOrderChangedStatusOnTheWay(int orderId)
        {
            try
            {
                await FoodPointOnTheWayOrderInner(orderId);
            }
            catch (Exception e)
            {
                _logger.LogError("Error while FoodPointClosedOrder {0}", e.Message);
            }
        }

        private async Task FoodPointOnTheWayOrderInner(int orderId)
        {
            using var scope = _serviceScopeFactory.CreateScope();

            await using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            var order = await db.Orders.FirstOrDefaultAsync(x => x.Id == orderId);

            if (order != null)
            {
                // Sets OnTheWay whatever status the order had before.
                order.OrderStatus = Domain.Entities.OrderStatus.OnTheWay;
                db.Entry(order).Property(x => x.OrderStatus).IsModified = true;
                await db.SaveChangesAsync();

                // Clients receive the order id with the new status under the
                // "ChangeOrderStatusModel" method name.
                await _commonHub.Clients.All.SendAsync("ChangeOrderStatusModel",new Shared.Models.ChangeOrderStatusModel
                {
                    OrderId = orderId,
                    OrderStatus = Domain.Entities.OrderStatus.OnTheWay
                });
            }
        }
    }
}
