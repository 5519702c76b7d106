/*
 * Keeps an in-memory set of articul ids to push to the call-center service, and works through it
 * from a background task. StartLoop launches Loop, which first seeds the set from today's latest
 * orders. Every five seconds it then checks each id against the Orders table; when a matching
 * order exists it calls UpdateOrder and drops the id on success. AddOrder and RemoveOrder may run
 * on other threads while the loop runs, since the set is a ConcurrentDictionary. Stop and Dispose
 * only clear the flag the loop reads between passes.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public class FoodPointComingOrderStore : IFoodPointComingOrderStore, IDisposable
    {
        private readonly ICallCenterOrderApiService _callCenterOrderApiService;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<CallCenterSendedOrder> _logger;
        private bool _loop = true;
        private bool _isStarted;
        /// <summary>
        /// Maps each articul id to the number of passes in which its order existed but UpdateOrder
        /// did not return true.
        /// </summary>
        private readonly ConcurrentDictionary<int, Countable> _comingOrdersStorage;

        public FoodPointComingOrderStore(ICallCenterOrderApiService callCenterOrderApiService, IServiceScopeFactory serviceScopeFactory, ILogger<CallCenterSendedOrder> logger)
        {
            _comingOrdersStorage = new ConcurrentDictionary<int, Countable>();
            _callCenterOrderApiService = callCenterOrderApiService;
            _serviceScopeFactory = serviceScopeFactory;
            _logger = logger;
        }

        public void StartLoop()
        {
            // Repeated calls return here, so one instance starts the background loop once.
            if (_isStarted)
                return;

            _isStarted = true;

            _ = Task.Run(async () =>
            {
                await Loop();
            });
        }

        public void Stop()
        {
            _loop = false;
        }

        public void AddOrder(int articulId)
        {
            // Adding an id that is already present replaces its counter with a fresh one, so its
            // retry count restarts at zero.
            _comingOrdersStorage.AddOrUpdate(articulId, new Countable(), (x, y) =>
            {
                return new Countable();
            });
        }

        public void RemoveOrder(int articulId)
        {
            _comingOrdersStorage.TryRemove(articulId, out var _);
        }

        private async Task Loop()
        {
            await LoadTodayData();

            // The flag is read only here, so after Stop the loop still finishes its current delay
            // and pass before ending.
            while (_loop)
            {
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(5));

                    var storage = _comingOrdersStorage;

                    // Enumerating a ConcurrentDictionary while RemoveOrder deletes entries does
                    // not throw. Any exception skips the rest of the pass, and the loop retries
                    // after the next delay.
                    foreach (var item in storage)
                    {
                        var isExists = await CheckIfOrderExist(item.Key);

                        if (isExists)
                        {
                            // Count grows only when the order exists, so an id whose order never
                            // appears stays in the set.
                            item.Value.Count++;

                            if (await _callCenterOrderApiService.UpdateOrder(item.Key, true))
                            {
                                RemoveOrder(item.Key);
                            }
                        }

                        // After 21 passes with an existing order and a failed update, Count is 21
                        // > 20 and the id is dropped.
                        if (item.Value.Count > 20)
                        {
                            RemoveOrder(item.Key);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private async Task LoadTodayData()
        {
            try
            {
                using (var scope = _serviceScopeFactory.CreateScope())
                using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    // Takes at most the 10 newest (highest Id) non-canceled orders created on
                    // today's local date with a positive articul id. Any failure leaves the set
                    // unseeded.
                    var orders = await db.Orders
                        .AsNoTracking()
                        .Where(x => x.Created.Date == DateTime.Now.Date)
                        .Where(x => x.ArticulId > 0)
                        .Where(x => x.IsCanceled == false)
                        .OrderByDescending(x => x.Id)
                        .Take(10)
                        .Select(x => x.ArticulId)
                        .ToListAsync();

                    foreach (var articulId in orders)
                    {
                        AddOrder(articulId);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task<bool> CheckIfOrderExist(int articulId)
        {
            using (var scope = _serviceScopeFactory.CreateScope())
            using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
            {
                var order = await db.Orders
                    .AsNoTracking()
                    .FirstOrDefaultAsync(x => x.ArticulId == articulId);

                if (order == null)
                    return false;

                return true;
            }
        }

        public void Dispose()
        {
            _loop = false;
        }

        internal class Countable
        {
            public int Count { get; set; }

        }
    }
}
