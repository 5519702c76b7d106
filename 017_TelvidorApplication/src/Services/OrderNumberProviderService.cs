/*
 * Hands out sequential order numbers per order-type group, cycling within each group's configured
 * start and end range. LoadInitial must run first. It reads each type's range, group and next
 * number from the database, caches one counter per group, and records which group each order type
 * belongs to. GetOrderNumber then serves numbers from the cached counter under a static semaphore.
 * It falls back to a database read when the type has no cached group, and to a random number from
 * 500 to 599 when anything throws.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class OrderNumberProviderService : IOrderNumberProvider
    {
        /// <summary>
        /// Static, so one permit is shared by every instance; it serializes GetOrderNumber, because
        /// OrderNumberContainer increments its counter without any locking of its own.
        /// </summary>
        private static SemaphoreSlim _slim = new SemaphoreSlim(1);
        private readonly IServiceScopeFactory _serviceScope;
        private readonly ILogger<OrderNumberProviderService> _logger;
        public ConcurrentDictionary<string, OrderNumberContainer> OrderNumbers { get; }
        public List<OrderTypeGroup> OrderGroups { get; }
        public OrderNumberProviderService(IServiceScopeFactory serviceScope, ILogger<OrderNumberProviderService> logger)
        {
            OrderNumbers = new ConcurrentDictionary<string, OrderNumberContainer>();
            OrderGroups = new List<OrderTypeGroup>();
            _serviceScope = serviceScope;
            _logger = logger;
        }
        public async Task LoadInitial()
        {
            OrderType[] orderTypes = { OrderType.Pickup, OrderType.Delivery, OrderType.Driveoff, OrderType.Dineon, OrderType.TableOrder, OrderType.Virtual };
            // Clearing first makes a repeated call rebuild both caches from current database
            // values instead of merging with older counters.
            OrderNumbers.Clear();
            OrderGroups.Clear();
            using var scope = _serviceScope.CreateScope();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            for (int i = 0; i < orderTypes.Length; i++)
            {
                var orderType = orderTypes[i];
                var orderNumber = await GetOrderNumberFromDb(db, orderType);
                OrderNumberContainer container = new OrderNumberContainer(orderNumber.orderNumber, orderNumber.provider.StartNumber, orderNumber.provider.EndNumber);
                OrderGroups.Add(new OrderTypeGroup(orderNumber.provider.GroupNumber ?? "A", orderType));
                // Order types with the same GroupNumber share one container, and the container with
                // the highest database number is kept, so the shared counter starts from the highest
                // number among those types. A null group is stored under "A".
                OrderNumbers.AddOrUpdate(orderNumber.provider.GroupNumber ?? "A", container, (s, v) => int.Parse(v.OrderNumber) >= int.Parse(container.OrderNumber) ? v : container);
            }
        }
        public async Task<string> GetOrderNumber(OrderType orderType)
        {
            await _slim.WaitAsync(TimeSpan.FromSeconds(2000));
            try
            {

                // UnSetFlag is applied for TableOrder and Virtual before the lookup, so
                // OrderGroups is searched with the value left after those two flags.
                orderType = orderType.UnSetFlag(OrderType.TableOrder);
                orderType = orderType.UnSetFlag(OrderType.Virtual);

                var orderProvider = OrderGroups.FirstOrDefault(f => f.OrderType == orderType);
                if (orderProvider?.Group != null && OrderNumbers.TryGetValue(orderProvider.Group, out var value))
                {
                    return value.GetNextOrderNumber();
                }
                // Reached when no group entry matches or its container is missing; this path
                // queries the database on every call and leaves the cache unchanged.
                using var scope = _serviceScope.CreateScope();
                using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
                var orderNumber = await GetOrderNumberFromDb(db, orderType);
                return orderNumber.orderNumber;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while try to get order number {Error}", ex.ToString());
                // This fallback number is not tied to any group's range or counter, and the
                // finally block still releases the permit.
                return new Random().Next(500, 600).ToString();
            }
            finally
            {
                _slim.Release();
            }

        }
        private async Task<(string orderNumber,OrderNumberProvider provider)> GetOrderNumberFromDb(TelviDorDbContext dbContext, OrderType orderType)
        {
            var orderProvider = await dbContext.OrderNumberProviders.FirstOrDefaultAsync(x => x.OrderType == orderType);
            if (orderProvider == null)
            {
                // Used when no provider row exists for the type: range 0 to 100 in group A.
                orderProvider = new OrderNumberProvider { EndNumber = 100, StartNumber = 0, GroupNumber = "A" };
            }
            var lastOrderNumber = 0;
            // TableOrder types use the call-center script; all others pass the enum's integer
            // value to the generated script.
            var sql = orderType.HasFlag(OrderType.TableOrder) ? Script.GetMaxCallCenterOrderNumber : Script.GenerateGetMaxOrderNumber((int)orderType);
            using (var command = dbContext.Database.GetDbConnection().CreateCommand())
            {
                command.CommandText = sql;
                await dbContext.Database.OpenConnectionAsync();
                using (var result = await command.ExecuteReaderAsync())
                {
                    if (await result.ReadAsync())
                    {
                        if (!(await result.IsDBNullAsync(0)))
                        {
                            lastOrderNumber = result.GetInt32(0);
                        }
                        // A true second column sets lastOrderNumber to EndNumber, which makes the
                        // check below wrap to StartNumber.
                        if (!await result.IsDBNullAsync(1) && result.GetBoolean(1))
                        {
                            lastOrderNumber = orderProvider.EndNumber;
                        }
                    }
                }
            }
            var orderNumber = lastOrderNumber + 1;
            // With a range of 0 to 100, a last number of 57 gives 58. A last number of 100, or the
            // flag set, gives 101, which exceeds 100, so 0 is returned.
            if (orderNumber > orderProvider.EndNumber)
            {
                return (orderProvider.StartNumber.ToString(), orderProvider);
            }
            return ((orderNumber).ToString(), orderProvider);
        }
    }
    /// <summary>
    /// Maps an order type to the group key of its shared counter; GetOrderNumber uses the first
    /// entry that matches the type.
    /// </summary>
    public class OrderTypeGroup
    {
        public OrderTypeGroup(string group, OrderType orderType)
        {
            Group = group;
            OrderType = orderType;
        }
        public string Group { get; set; }
        public OrderType OrderType { get; set; }
    }
    /// <summary>
    /// Counter for one group: _nextOrderNumber is the next value to hand out, and OrderNumber is
    /// the last value returned, or the seed before any call.
    /// </summary>
    public class OrderNumberContainer
    {
        int _nextOrderNumber;
        public string OrderNumber { get; set; }
        public int From { get; set; }
        public int To { get; set; }
        public OrderNumberContainer(string orderNumber, int from, int to)
        {
            // A non-numeric string leaves _nextOrderNumber at 0. OrderNumber is rebuilt from the
            // parsed value, so it always holds an integer string, which the int.Parse calls in
            // LoadInitial depend on.
            int.TryParse(orderNumber, out _nextOrderNumber);
            From = from;
            To = to;
            OrderNumber = _nextOrderNumber.ToString();
        }
        public string GetNextOrderNumber()
        {

            // With From 0 and To 100, a next value of 100 returns 100 and moves to 101. The
            // following call is out of range, so it returns 0 and moves to 1.
            if (_nextOrderNumber < From || _nextOrderNumber > To)
            {
                OrderNumber = From.ToString();
                _nextOrderNumber = From + 1;
            }
            else
            {
                OrderNumber = _nextOrderNumber.ToString();
                _nextOrderNumber = _nextOrderNumber + 1;
            }
            return OrderNumber;
        }
    }
}
