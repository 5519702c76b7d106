/*
 * Polls the call-center order outbox every 15 seconds, asks the synchronization API for the status
 * of each pending entry, and records the answers. Each pass opens its own DI scope and DbContext,
 * loads at most 20 of the oldest unhandled entries from the last 24 hours, and marks each entry
 * with a non-zero successful status as handled. When any entry changed, the outbox rows are saved
 * first, then the linked orders get their number or reopened state, and finally a status list is
 * read back from the database and broadcast to every SignalR client on CommonHub.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Linq;
using System.Collections.Generic;

namespace TelviDor.WebApi.HostedServices
{
    public class CallCenterOrderHostedService : BackgroundService
    {
        /// <summary>
        /// The hosted service lives for the whole application, so scoped services such as the
        /// DbContext are resolved from a fresh scope on each pass instead of being injected here.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<CallCenterOrderHostedService> _logger;
        /// <summary>
        /// Used only to turn a restaurant id into its title when building the broadcast.
        /// </summary>
        private readonly FoodPointsStore _foodPointsStore;

        public CallCenterOrderHostedService(
            IServiceScopeFactory serviceScopeFactory,
            ILogger<CallCenterOrderHostedService> logger,
            FoodPointsStore foodPointsStore
        )
        {
            _logger = logger;
            _foodPointsStore = foodPointsStore;
            _serviceScopeFactory = serviceScopeFactory;
        }

        /// <summary>
        /// The delay comes before the work, so the first poll happens 15 seconds after start and
        /// then roughly every 15 seconds plus the time a pass takes.
        /// </summary>
        protected override async Task ExecuteAsync(
            CancellationToken stoppingToken
        )
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(15), stoppingToken);

                // Any failure in a pass is logged and the loop continues, so one bad pass does not
                // stop the service.
                try
                {
                // The scope and DbContext are disposed at the end of each pass, so no tracked
                // entities carry over between passes.
                using (var scope = _serviceScopeFactory.CreateScope())
                using (var dbContext =
                    scope.ServiceProvider.GetRequiredService<TelviDorDbContext
                    >())
                {
                    var logger =
                        scope.ServiceProvider
                           .GetRequiredService<ILogger<
                                CallCenterOrderHostedService
                            >>();

                    var orderService =
                        scope.ServiceProvider
                           .GetRequiredService<ISynchronizationOrderApiService>();

                    var orderApi =
                        scope.ServiceProvider
                           .GetRequiredService<ISynchronizationApiClient>();

                    // Local time is used for the cutoff; an entry older than 24 hours is no longer
                    // selected and stays unhandled.
                    var last24Hours = DateTime.Now.AddHours(-24);

                    // The batch is capped at 20, oldest first: with 50 pending entries, a pass
                    // checks 20, and the rest wait for later passes unless they fall out of the
                    // 24-hour window first.
                    var orderList =
                        await dbContext.CallCenterOrdersOutbox
                           .Where(t => !t.Handled)
                           .Where(t => t.CreatedAt >= last24Hours)
                           .OrderBy(t => t.CreatedAt)
                           .Take(20)
                           .ToListAsync()
;

                    // Collects the order id and cloud status for each entry marked handled in this
                    // pass; later steps use it to update and announce those orders.
                    var changedOrdersId = new List<OrderIdCallCenterStatus
                    >();

                    foreach (var entry in orderList)
                    {
                        // Errors are caught per entry, so one failed request leaves only that
                        // entry unhandled, and the rest of the batch is still checked.
                        try
                        {
                            // The status is requested by the web order id together with the outbox
                            // entry's version, so each version of an order is checked separately.
                            var status =
                                await orderApi.GetCallCenterOrderStatus(
                                    entry.WebEvnovikOrderId,
                                    entry.Version
                                );

                            // The property pattern requires a non-null result with Success set;
                            // any other answer leaves the entry untouched, and it is asked again
                            // on the next pass.
                            if (
                                status is
                                {
                                    Success: true
                                }
                            )
                            {
                                // не указанный (0) не учитываем
                                if (status.Value.Status == 0)
                                {
                                    // An entry with status 0 stays unhandled and is polled again
                                    // on later passes until it gets a real status or ages past 24
                                    // hours.
                                    continue;
                                }
                                // помечаем как обработанный
                                // для остальных типов добавляем в список обработанных

                                changedOrdersId.Add(
                                    new OrderIdCallCenterStatus(
                                        entry.OrderId,
                                        status.Value
                                    )
                                );

                                // This only changes the tracked entity; nothing is written until
                                // SaveChangesAsync below.
                                HandleCloudStatus(entry, status.Value);
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            _logger.LogWarning(
                                "Cloud timeout while checking order status"
                            );
                        }
                        catch (HttpRequestException)
                        {
                            _logger.LogWarning(
                                "Cloud unreachable while checking order status"
                            );
                        }
                        catch (Exception e)
                        {
                            _logger.LogError(
                                e,
                                "Unexpected error while syncing order status"
                            );
                        }
                    }

                    // When no entry changed, nothing is saved and no message is sent for this
                    // pass.
                    if (changedOrdersId.Any())
                    {
                        // The hub context is resolved only when there is something to broadcast.
                        var hubContext =
                            scope.ServiceProvider
                               .GetRequiredService<IHubContext<CommonHub>
                                >();

                        // Saves the handled flags and statuses before the order updates, because
                        // the broadcast later reads outbox status from the database.
                        await dbContext.SaveChangesAsync();

                        // Must run before the broadcast, because the broadcast queries the
                        // database and would not see unsaved order changes.
                        await UpdateOrderNumbers(dbContext, changedOrdersId);

                        await NotifyOrderStatusChanged(
                            dbContext,
                            hubContext,
                            changedOrdersId.Select(t => t.OrderId)
                        );
                    }
                }
                }
                catch (Exception e)
                {
                    _logger.LogError(
                        e,
                        "Unexpected error while syncing order status"
                    );
                }
            }
        }

        /// <summary>
        /// Marks an outbox entry handled and copies the cloud result onto it. The enum cast
        /// converts by numeric value, so each cloud status maps to the outbox status with the same
        /// number. For any status other than OK, the error code falls back to 0 and the message to
        /// null when no error data came back.
        /// </summary>
        private void HandleCloudStatus(
            CallCenterOrderOutbox callCenterOrderOutbox,
            GetCallCenterOrderStatus getCallCenterOrderStatus
        )
        {
            callCenterOrderOutbox.Handled = true;
            callCenterOrderOutbox.HandeledAt = DateTime.Now;
            callCenterOrderOutbox.Status = (CallCenterOrderOutboxStatus)getCallCenterOrderStatus.Status;

            if (
                getCallCenterOrderStatus.Status !=
                CallCenterOrderStatusEnum.OK
            )
            {
                callCenterOrderOutbox.ErrorCode =
                    getCallCenterOrderStatus.ErrorData?.ErrorCode ?? 0;
                callCenterOrderOutbox.ErrorMessage =
                    getCallCenterOrderStatus.ErrorData?.Error;
            }
        }

        /// <summary>
        /// Loads all affected orders in one query, then applies each cloud status to its order in
        /// list order. If the same order appears twice in a batch, the later entry's changes are
        /// the ones that remain. Ids with no matching order are skipped.
        /// </summary>
        private async Task UpdateOrderNumbers(
            TelviDorDbContext dbContext,
            IEnumerable<OrderIdCallCenterStatus> ordersDto
        )
        {
            var ordersIdList =
                ordersDto.Select(t => t.OrderId);

            var ordersList =
                await dbContext.Orders
                   .Where(t => ordersIdList.Contains(t.Id))
                   .ToListAsync();

            foreach (var item in ordersDto)
            {
                var order =
                    ordersList.FirstOrDefault(
                        t => t.Id == item.OrderId
                    );

                if (order is not null)
                {
                    // Only an OK status carries an order number worth copying; other statuses
                    // leave the current number in place.
                    if (item.Status.Status == CallCenterOrderStatusEnum.OK)
                    {
                        order.OrderNumber = item.Status.OrderNumber;
                    }

                    // DateTime.MinValue is the value for "not closed". A closed order that the
                    // cloud still reports as queued or in process is reopened by clearing its
                    // close time, closing worker and cancel flag and setting it back to
                    // NotComplete.
                    if (order.Closed != DateTime.MinValue)
                    {
                        if (
                            item.Status.Status ==
                            CallCenterOrderStatusEnum.Queue ||
                            item.Status.Status ==
                            CallCenterOrderStatusEnum.InProcess
                        )
                        {
                            order.Closed = DateTime.MinValue;
                            order.WorkerCloseId = null;
                            order.OrderStatus = OrderStatus.NotComplete;
                            order.IsCanceled = false;
                        }
                    }
                }
            }
            // A second save, separate from the outbox save, commits the order changes.
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Builds one DTO per changed order, takes the status from its highest-version outbox row,
        /// and sends the whole list to every connected client in one message.
        /// </summary>
        private async Task NotifyOrderStatusChanged(
            TelviDorDbContext dbContext,
             IHubContext<CommonHub> hubContext,
            IEnumerable<int> ordersId
        )
        {
            // The projection runs in the database, so the address and phone are read only when
            // their foreign keys are set; otherwise they are null.
            var orders =
                await
                    dbContext.Orders
                        .Where(t => ordersId.Contains(t.Id))
                        .Select(
                            t =>
                                new
                                {
                                    t.Id,
                                    t.ArticulId,
                                    CreatedAt = t.Created,
                                    CustomerAddress =
                                        t.CustomerAddressId.HasValue
                                            ? t.CustomerAddress.Address
                                            : null,
                                    CustomerPhoneNumber =
                                        t.CustomerId.HasValue
                                            ? t.Customer.PhoneNumber
                                            : null,
                                    t.OrderNumber,
                                    t.OrderType,
                                    RestaurantId = t.FoodPointId,
                                    t.Total,
                                    IsClosed =
                                        t.Closed != DateTime.MinValue
                                }
                        )
                        .ToListAsync();

            var ordersIdList =
                orders.Select(t => t.Id);

            // Loads every outbox row for these orders, not only the ones handled in this pass, so
            // the latest version can be chosen below.
            var callCenterOrdersOutbox =
                await
                    dbContext.CallCenterOrdersOutbox
                        .Where(t => ordersIdList.Contains(t.OrderId))
                        .Select(
                            t =>
                                new
                                {
                                    t.Status,
                                    t.ErrorCode,
                                    t.ErrorMessage,
                                    t.Version,
                                    t.OrderId
                                }
                        )
                        .ToListAsync();

            var result =
                new List<GetActiveCallCenterOrderDto>();

            var foodPoints =
                await _foodPointsStore.GetFoodPointConnections();

            foreach (var order in orders)
            {
                var newEntry =
                    new GetActiveCallCenterOrderDto
                    {
                        ArticulId = order.ArticulId,
                        CreatedAt = order.CreatedAt,
                        CustomerAddress = order.CustomerAddress,
                        CustomerPhoneNumber = order.CustomerPhoneNumber,
                        Id = order.Id,
                        OrderNumber = order.OrderNumber,
                        OrderType = order.OrderType,
                        RestaurantId = order.RestaurantId,
                        Total = order.Total,
                        RestaurantName =
                            order.RestaurantId == 0
                                ? "Филиал не выбран"
                                : _foodPointsStore
                                .GetFoodPointTitle(
                                    order.RestaurantId
                                ),
                    };

                // Picks the highest version for this order: with rows of versions 1 and 3 for
                // order 7, version 3 supplies the status.
                var statusInfo =
                    callCenterOrdersOutbox
                       .OrderByDescending(t => t.Version)
                       .FirstOrDefault(t => t.OrderId == order.Id);

                // An order with no outbox row is still sent, with Status and Version left at their
                // defaults.
                if (statusInfo is not null)
                {
                    newEntry.Status = statusInfo.Status;

                    if (newEntry.Status ==
                        CallCenterOrderOutboxStatus.Error)
                    {
                        // Error details are attached only for the Error status, so other statuses
                        // send no error data.
                        newEntry.ErrorData =
                            new GetActiveCallCenterOrderError
                            {
                                Code = statusInfo.ErrorCode,
                                Message = statusInfo.ErrorMessage
                            };
                    }

                    newEntry.Version = statusInfo.Version;

                    // A closed order whose latest status is OK is left out of the broadcast.
                    if (
                        order.IsClosed &&
                        newEntry.Status == CallCenterOrderOutboxStatus.OK
                    )
                    {
                        continue;
                    }
                }

                result.Add(newEntry);
            }

            // Sent to all clients, even when every order was filtered out and the list is empty.
            await hubContext.Clients.All.SendAsync(
                "CALL_CENTER_ORDERS_STATUS_CHANGED",
                result
            );
        }
    }
}
