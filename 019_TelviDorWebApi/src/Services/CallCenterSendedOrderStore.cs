/*
 * Tracks orders that were sent onward and, in a background loop, reports those that have not been
 * accepted. Entries are keyed by order id in a concurrent dictionary that public callers add to
 * and remove from while the loop reads it. After StartLoop, each pass waits two minutes and then
 * looks at flagged entries. Entries with an ArticulId are checked with the call-center service,
 * their result is written to the database, and accepted ones are dropped. Entries that are not
 * accepted and not canceled, and every flagged entry without an ArticulId, are broadcast to all
 * hub clients as "OrderDoesntReachFoodPoint". Each database call opens its own DI scope and
 * context, so no context is held between passes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.Shared.Models;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Models;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services
{
    public class CallCenterSendedOrderStore : ICallCenterSendedOrderStore, IDisposable
    {
        private readonly ICallCenterOrderApiService _callCenterOrderApiService;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<CallCenterSendedOrder> _logger;

        private bool _isStarted;

        /// <summary>
        /// Keyed by order id; the value holds the ArticulId and the time the entry was added. Add
        /// and Remove callers and the loop share it without locks, and enumerating a
        /// ConcurrentDictionary tolerates changes made during the loop.
        /// </summary>
        private readonly ConcurrentDictionary<int, SendedOrderStorage> _sendedOrdersToFoodPoints;

        /// <summary>
        /// Checked at the top of each pass, so after Stop or Dispose the loop still finishes its
        /// current delay and pass.
        /// </summary>
        private bool _loop = true;

        public CallCenterSendedOrderStore(ICallCenterOrderApiService callCenterOrderApiService,
            IServiceScopeFactory serviceScopeFactory, IHubContext<CommonHub> hubContext,
            ILogger<CallCenterSendedOrder> logger)
        {
            _sendedOrdersToFoodPoints = new ConcurrentDictionary<int, SendedOrderStorage>();
            _callCenterOrderApiService = callCenterOrderApiService;
            _serviceScopeFactory = serviceScopeFactory;
            _hubContext = hubContext;
            _logger = logger;
        }
        
        public void StartLoop()
        {
            // Repeat calls do nothing; the loop task is not awaited, so Loop catches its own
            // exceptions.
            if (_isStarted)
            {
                return;
            }
            _isStarted = true;
            Task.Run(async () => await Loop());
        }

        public void Stop()
        {
            _loop = false;
        }

        public void AddSendedOrder(int myOrderId, int articulId)
        {
            var newOrder = new SendedOrderStorage
            {
                ArticulId = articulId,
                Created = DateTime.Now
            };
            // A second call for the same order id replaces the entry, so Created is reset to now
            // and the entry's timing starts over.
            _sendedOrdersToFoodPoints.AddOrUpdate(myOrderId, newOrder, (x, y) => newOrder);
        }

        public void RemoveOrder(int myOrderId)
        {
            // An id that is not tracked is ignored.
            _sendedOrdersToFoodPoints.TryRemove(myOrderId, out var _);
        }

        private async Task Loop()
        {
            while (_loop)
            {
                try
                {
                    // The delay comes first, so the first check happens two minutes after
                    // StartLoop.
                    await Task.Delay(TimeSpan.FromMinutes(2));

                    // This is the live dictionary, not a snapshot, so RemoveOrder calls during the
                    // pass change what is enumerated.
                    var sendedOrdersToFoodPoints = _sendedOrdersToFoodPoints;

                    var dontReachedOrdersToFoodPointList = new Dictionary<int, SendedOrderStorage>();
                    var dontReachedOrdersToCallCenterList = new Dictionary<int, SendedOrderStorage>();

                    foreach (var item in sendedOrdersToFoodPoints)
                    {
                        // Entries without the PassMoreThanTwoMinutes flag are skipped until a
                        // later pass.
                        if (item.Value.PassMoreThanTwoMinutes)
                        {
                            // Entries without an ArticulId are not checked with the service; they
                            // are reported by looking the order up by its id.
                            if (item.Value.ArticulId == 0)
                            {
                                dontReachedOrdersToCallCenterList.Add(item.Key, item.Value);
                            }
                            else
                            {
                                var result = await _callCenterOrderApiService.CheckOrder(item.Value.ArticulId);
                                // The accepted state is stored before tracking is decided. An
                                // order that is not accepted stays in the dictionary, so it is
                                // checked and reported again on every pass until it is accepted or
                                // removed.
                                await UpdateOrder(item.Value.ArticulId, result.AcceptedState);

                                if (result.AcceptedState)
                                {
                                    RemoveOrder(item.Key);
                                }
                                else
                                {
                                    dontReachedOrdersToFoodPointList.Add(item.Key, item.Value);
                                }
                            }
                        }
                    }

                    foreach (var item in dontReachedOrdersToFoodPointList)
                    {
                        // Looks the order up by ArticulId, not by the dictionary key. If there is
                        // no match, nothing is sent and the entry stays tracked.
                        var currentDbOrder = await GetOrder(x => x.ArticulId == item.Value.ArticulId);
                        if (currentDbOrder != null)
                        {
                            if (currentDbOrder.IsCanceled)
                            {
                                RemoveOrder(item.Key);
                            }
                            else
                            {
                                // Goes to every connected client, with the creation time and order
                                // number taken from the database row.
                                await _hubContext.Clients.All.SendAsync("OrderDoesntReachFoodPoint", 
                                    new CallCenterSendedOrder()
                                    {
                                        ArticulId = item.Value.ArticulId,
                                        CurrentOrderId = item.Key,
                                        Created = currentDbOrder.Created,
                                        OrderNumber = currentDbOrder.OrderNumber
                                    });
                            }
                        }
                    }

                    // These entries are never removed here, so they are broadcast on each pass
                    // until RemoveOrder is called elsewhere.
                    foreach (var item in dontReachedOrdersToCallCenterList)
                    {
                        var currentDbOrder = await GetOrder(x => x.Id == item.Key);
                        await _hubContext.Clients.All.SendAsync("OrderDoesntReachFoodPoint", 
                            new CallCenterSendedOrder
                            {
                                ArticulId = item.Value.ArticulId,
                                CurrentOrderId = item.Key,
                                Created = currentDbOrder.Created,
                                OrderNumber = currentDbOrder.OrderNumber
                            });
                    }
                }
                catch (Exception e)
                {
                    // An exception ends only the current pass. Changes made earlier in that pass
                    // remain, and the next pass starts after the next delay.
                    _logger.LogError("Error while send and check for checked status {0}\n{1}", e.Message, e.InnerException?.Message);
                }
            }
        }
        
        /// <summary>
        /// Updates only the first order with the given ArticulId and returns null if there is none.
        /// The scope and context are disposed when the method returns.
        /// </summary>
        private async Task<Order> UpdateOrder(int articulId, bool isSuccess)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            
            var existedOrder = await db.Orders.FirstOrDefaultAsync(x => x.ArticulId == articulId);
            if (existedOrder == null)
            {
                return null;
            }
            
            // Success sets Finished and leaves Closed as it is; failure sets Canceled and sets
            // Closed to default(DateTime).
            existedOrder.Closed = isSuccess ? existedOrder.Closed : new DateTime();
            existedOrder.OrderStatus = isSuccess ? OrderStatus.Finished : OrderStatus.Canceled;

            // Both properties are marked modified so SaveChangesAsync writes them even when their
            // values did not change.
            db.Entry(existedOrder).Property(x => x.OrderStatus).IsModified = true;
            db.Entry(existedOrder).Property(x => x.Closed).IsModified = true;
            await db.SaveChangesAsync();
            return existedOrder;
        }

        private async Task<Order> GetOrder(System.Linq.Expressions.Expression<Func<Order, bool>> expression)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            // Untracked because the result is only read; it returns null when nothing matches.
            return  await db.Orders.AsNoTracking().FirstOrDefaultAsync(expression);
        }

        public void Dispose()
        {
            // Only ends the loop; no other resources are released.
            _loop = false;
        }
    }
}
