/*
 * Tracks connected SignalR clients by IP address, keeps each table's busy or free state in step
 * with them, and builds the initial order list for TV displays. Connection data lives in the
 * dictionary owned by ISignalRClientProvider, so every holder of that provider sees the same
 * entries. A mobile message caches the connection and sets its table's state. When a client device
 * disconnects, its table is freed, and losing all clients clears every table state. TV handshakes
 * read the style and pending orders from the database through a fresh DI scope on each call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Models.Request;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;


namespace TelviDor.WebApi.Services
{
    public class SignalRClientHandler : ISignalRClientHandler
    {

        private readonly ILogger<SignalRClientHandler> _logger;
        private readonly ITableStateProvider _tableStateProvider;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        /// <summary>
        /// Keyed by client IP, so a second connection from the same address replaces the first.
        /// </summary>
        public ConcurrentDictionary<string, ConnectionData> ConnectionClients { get; }

        public SignalRClientHandler(ITableStateProvider tableStateProvider, ISignalRClientProvider signalRClientProvider,
            IServiceScopeFactory serviceScopeFactory, ILogger<SignalRClientHandler> logger)
        {
            _logger = logger;
            _tableStateProvider = tableStateProvider;
            _serviceScopeFactory = serviceScopeFactory;
            ConnectionClients = signalRClientProvider.ConnectionClients;
        }


        /// <summary>
        /// Если у клиентского устройства произошел краш – то от него нет сообщения об отключении и столик остается в состоянии занят.
        /// При отключении клиента удаляем его IP из ConnectionClients и, если это клиентское устройство, меняем состояние столика на свободен.
        /// </summary>
        public int ClientDisconnected(string ipAddress)
        {
            if (ConnectionClients.TryGetValue(ipAddress, out var connectionData))
            {
                // Removing by key and value deletes the entry only if it still holds the data just
                // read, so a concurrent AddClient for the same IP is not undone.
                ConnectionClients.TryRemove(new KeyValuePair<string, ConnectionData>(ipAddress, connectionData));
                if (connectionData.TableMessage.TableMessageType == TableMessageType.ClientDevice)
                {
                    _tableStateProvider.TableStateChanged(connectionData.TableMessage.TableId, false);
                    // Returns the freed table id; an unknown IP or a device that is not a client
                    // device yields 0 and changes no table state.
                    return connectionData.TableMessage.TableId;
                }
            }

            return 0;
        }

        /// <summary>
        /// Кэшируем инфу о подключенном клиенте и его сообщении о столике
        /// </summary>
        public void AddClient(string ipAddress, string connectionId, TableMessage tableMessage)
        {
            var connectionData = new ConnectionData
            {
                TableMessage = tableMessage,
                ConnectionId = connectionId
            };

            // An existing entry for this IP is overwritten with the new connection data.
            ConnectionClients.AddOrUpdate(ipAddress, connectionData, (ipadress, m) => connectionData);
        }

        public void AllClientsDisconnected()
        {
            _tableStateProvider.ClearStates();
        }

        public async Task<RootModelForTvRequest> TvDeviceConnected(string ipAddress)
        {
            _logger.LogInformation("Tv connected old version " + ipAddress);
            try
            {
                // A new scope gives this call its own DbContext, which is disposed when the call
                // ends.
                using (var scope = _serviceScopeFactory.CreateScope())
                using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    // Takes the first style row; if the table has no rows, the style is null.
                    var style = await db.TvControlsStyle.AsNoTracking().FirstOrDefaultAsync();

                    // In this older filter the order type must equal HallOrders or TakeAway
                    // exactly, compared as integers.
                    var orders = await db.Orders.AsNoTracking()
                        .Where(x => (int)x.OrderType == (int)OrderType.HallOrders ||
                                    (int)x.OrderType == (int)OrderType.TakeAway)
                        .Where(x => !x.IsCanceled)
                        .Where(x => !x.IsOrderReady)
                        .Select(x => new OrderForTvRequest(x.Created, x.OrderNumber, x.Id, x.IsOrderReady,
                            x.OrderType))
                        .ToListAsync();


                    return new RootModelForTvRequest
                    {
                        Initial = orders,
                        Style = style
                    };
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and falls through to an empty order list with a default
                // style, so nothing is thrown to the caller.
                _logger.LogError("Tv error while TvDeviceConnected " + ipAddress + " ," + ex.Message);
            }

            return new RootModelForTvRequest
            {
                Initial = new OrderForTvRequest[] { },
                Style = new TvControlsStyle()
            };
        }


        public async Task<RootModelForTvRequest> TvDeviceConnectedV2(DisplayOrderSetting displayOrderSetting, string ipAddress)
        {
            _logger.LogInformation("Tv connected new version " + ipAddress);
            try
            {
                using (var scope = _serviceScopeFactory.CreateScope())
                using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    var style = await db.TvControlsStyle.AsNoTracking().FirstOrDefaultAsync();

                    // Each display flag admits its kind of order. DineIn and Delivery must match
                    // exactly, while TakeAway and HallOrders match any type that has that flag
                    // set. With every flag false, no order is returned.
                    var orders = await db.Orders.AsNoTracking()
                        .Where(x => !x.IsCanceled)
                        .Where(x => !x.IsOrderReady)
                        .Where(x => (displayOrderSetting.DisplayTableOrders && x.OrderType == OrderType.DineIn)
                                || (displayOrderSetting.DisplayTakeAwayOrders && x.OrderType.HasFlag(OrderType.TakeAway))
                                || displayOrderSetting.DisplayDeliverOrders && x.OrderType == OrderType.Delivery
                                || displayOrderSetting.DisplayHallOrders && x.OrderType.HasFlag(OrderType.HallOrders))
                        .Select(x => new OrderForTvRequest(x.Created, x.OrderNumber, x.Id, x.IsOrderReady,
                            x.OrderType))
                        .ToListAsync();

                    return new RootModelForTvRequest
                    {
                        Initial = orders,
                        Style = style
                    };
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Tv error while TvDeviceConnected " + ipAddress + " ," + ex.Message);
            }

            return new RootModelForTvRequest
            {
                Initial = Array.Empty<OrderForTvRequest>(),
                Style = new TvControlsStyle()
            };
        }

        public Task ClientSendedMessageFromMobile(string ipAddress, string connectionId, TableMessage message)
        {
            // The connection is cached before the state change, so a later disconnect from this IP
            // can free the same table.
            AddClient(ipAddress, connectionId, message);
            // The table is set busy or free exactly as the device reports in IsBusy.
            _tableStateProvider.TableStateChanged(message.TableId, message.IsBusy);
            return Task.CompletedTask;
        }

    }
}
