/*
 * Central SignalR hub for terminals, TVs and table clients. On connect it reads the terminal-id
 * and accept-call-center-order headers to register the terminal and place the connection in
 * groups. On disconnect it undoes those registrations and reports the remaining client count.
 * OpenSession enforces a per-device-kind limit on live terminal sessions inside a database
 * transaction, freeing stale seats first and forcing out a replaced connection. The remaining
 * methods relay table state, TV setup data and notifications to all clients.
 */
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Models.Request;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;

using Microsoft.Extensions.Primitives;
using System;
using System.Linq;
using Telvidor.Application.Contract.Models;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Hubs
{
    public class CommonHub : Hub
    {
        /// <summary>
        /// Group names joined in OnConnectedAsync and TvDeviceConnected. OnDisconnectedAsync
        /// removes every connection from all four groups.
        /// </summary>
        public const string ExternalOrderGroup = "ExternalOrderGroup";
        public const string TvGroup = "TV";
        public const string PreOrderGroup = "PreOrder";
        public const string QuavonoGroup = "Quavono";
        private readonly TelviDorDbContext _dbContext;
        private readonly DeviceManager _deviceManager;
        private readonly DeviceStore _deviceStore;
        private readonly ITableStateProvider _tableStateProvider;
        private readonly ITableOrderService _tableOrderService;
        private readonly ILogger<CommonHub> _logger;
        private readonly ISignalRClientHandler _signalRClientHandler;
        private readonly ITerminalService _terminalService;
        public CommonHub(TelviDorDbContext dbContext, DeviceManager deviceManager, DeviceStore deviceStore,
            ITableStateProvider tableStateProvider, ITableOrderService tableOrderService, ILogger<CommonHub> logger
            , ISignalRClientHandler signalRClientHandler, ITerminalService terminalService)
        {
            _dbContext = dbContext;
            _deviceManager = deviceManager;
            _deviceStore = deviceStore;
            _tableStateProvider = tableStateProvider;
            _tableOrderService = tableOrderService;
            _logger = logger;
            _signalRClientHandler = signalRClientHandler;
            _terminalService = terminalService;
        }

        /// <summary>
        /// Records the sender under its remote IP and updates the table's state. When the table is
        /// freed, it loads the table's current order and attaches it as TableData with IsBusy
        /// false. It then broadcasts the message to every client.
        /// </summary>
        public async Task SendTableIsBusy(TableMessage message)
        {
            var ip = this.Context.Features.Get<IHttpConnectionFeature>();
            _signalRClientHandler.AddClient(ip.RemoteIpAddress?.ToString(), Context.ConnectionId, message);

            _tableStateProvider.TableStateChanged(message.TableId, message.IsBusy);

            if (!message.IsBusy)
            {
                var orderDetail = await _tableOrderService.GetTableOrder(message.TableId);

                message.TableData = HelperMethod.ToTableModelDto(orderDetail);
                message.TableData.IsBusy = message.IsBusy;
            }

            await Clients.All.SendAsync("RecieveTableMessage", message);
        }

        /// <summary>
        /// The lookup, stale cleanup, live count and update all run in one transaction. An unknown
        /// token aborts the connection and throws before any change is made.
        /// </summary>
        public async Task<OpenSessionResult> OpenSession(string terminalToken)
        {
            var now = DateTime.Now;

            await using var tx = await _dbContext.Database.BeginTransactionAsync();

            var staleSeconds = 60;

            var me = await _dbContext.Terminals.SingleOrDefaultAsync(t => t.Token == terminalToken);
            if (me == null)
            {
                Context.Abort();
                throw new HubException("Терминал не найден/выключен");
            }


            // Terminals of the same DeviceType and IsKDS flag whose LastActiveAt is 60 or more
            // seconds old lose their ConnectionId, which frees their seats before counting.
            var staleCutoff = now.AddSeconds(-staleSeconds);
            await _dbContext.Database.ExecuteSqlInterpolatedAsync($@"
                UPDATE ""Terminals""
                SET ""ConnectionId"" = NULL
                WHERE ""DeviceType"" = {me.DeviceType} AND ""ConnectionId"" IS NOT NULL AND ""LastActiveAt"" <= {staleCutoff} AND ""IsKDS"" = {me.IsKDS}");


            // FOR UPDATE locks the live rows of this device kind until commit or rollback, so
            // concurrent OpenSession calls for the same kind wait on each other at the limit
            // check.
            var alive = await _dbContext.Terminals
                .FromSqlInterpolated($@"
                    SELECT * FROM ""Terminals""
                    WHERE ""DeviceType"" = {me.DeviceType} AND ""ConnectionId"" IS NOT NULL AND ""LastActiveAt"" > {staleCutoff}
                    AND ""IsKDS"" = {me.IsKDS}
                    FOR UPDATE")
                .ToListAsync();

            var wasConnected = !string.IsNullOrEmpty(me.ConnectionId);
            var previousConnId = me.ConnectionId;

            var limit = await _deviceManager.GetDeviceLimit(me.OSFamily, me.IsKDS);
            // A terminal already holding a ConnectionId is let back in regardless of the count.
            // For example, with a limit of 3 and 3 live rows, a new terminal gets a rollback and
            // LimitExceeded, while a reconnecting one proceeds.
            if (!wasConnected && alive.Count >= limit)
            {
                await tx.RollbackAsync();
                return OpenSessionResult.LimitExceeded;
            }

            me.ConnectionId = Context.ConnectionId;
            me.LastActiveAt = now;
            me.LastIpAddress = Context.GetHttpContext()?.Connection.RemoteIpAddress?.ToString();

            await _dbContext.SaveChangesAsync();
            await tx.CommitAsync();

            // The old connection is told to log out only after commit. The send is not awaited, so
            // this call does not wait on the old client.
            if (wasConnected && previousConnId != Context.ConnectionId)
            {
                _ = Clients.Client(previousConnId).SendAsync("ForceLogout");
                return OpenSessionResult.PreviousSessionReplaced;
            }

            return OpenSessionResult.Ok;
        }


        /// <summary>
        /// With a terminal-id header, it gets or creates the terminal, sends its short name to the
        /// caller, and joins the optional PreOrder and Quavono groups. It also joins a group named
        /// after the token. Every connection is registered with the client handler as a free table
        /// message with count 0. The call-center group is joined only when the header parses as
        /// true.
        /// </summary>
        public override async Task OnConnectedAsync()
        {
            var feature = this.Context.Features.Get<IHttpConnectionFeature>();
            var context = Context.GetHttpContext();

            StringValues terminalToken = context.Request.Headers["terminal-id"];
            if (!string.IsNullOrWhiteSpace(terminalToken.ToString()))
            {
                var terminal = await _terminalService.GetOrCreateTerminal(terminalToken);
                await Clients.Client(Context.ConnectionId).SendAsync("TerminalCodeRecieve", terminal.DisplayShortName);
                if (terminal.AcceptPreOrderNotification)
                {
                    await Groups.AddToGroupAsync(Context.ConnectionId, PreOrderGroup);
                }

                if (terminal.AcceptQuavonoPaymentNotification)
                {
                    await Groups.AddToGroupAsync(Context.ConnectionId, QuavonoGroup);
                }

                await Groups.AddToGroupAsync(Context.ConnectionId, terminalToken);
            }

            _signalRClientHandler.AddClient(feature.RemoteIpAddress?.ToString(), Context.ConnectionId,
                TableMessage.BuildFree(0));

            var data = Context.GetHttpContext().Request.Headers["accept-call-center-order"];
            if (bool.TryParse(data.ToString(), out var a) && a)
            {
                await Groups.AddToGroupAsync(Context.ConnectionId, ExternalOrderGroup);
            }

            await base.OnConnectedAsync();
        }

        /// <summary>
        /// Drops the client by IP and gets the remaining count. When the handler's client set is
        /// empty, it signals that all clients disconnected. When clients remain, it broadcasts a
        /// free table message carrying that count.
        /// </summary>
        public override async Task OnDisconnectedAsync(Exception exception)
        {
            var feature = this.Context.Features.Get<IHttpConnectionFeature>();
            var countOfClients = _signalRClientHandler.ClientDisconnected(feature.RemoteIpAddress?.ToString());
            if (_signalRClientHandler.ConnectionClients.IsEmpty)
            {
                _signalRClientHandler.AllClientsDisconnected();
            }

            var context = Context.GetHttpContext();
            if (countOfClients > 0)
            {
                await Clients.All.SendAsync("RecieveTableMessage", TableMessage.BuildFree(countOfClients));
            }

            StringValues terminalId = context.Request.Headers["terminal-id"];

            // Removal from a group the connection never joined is harmless, so all fixed groups
            // are cleared unconditionally.
            await Groups.RemoveFromGroupAsync(Context.ConnectionId, TvGroup);
            await Groups.RemoveFromGroupAsync(Context.ConnectionId, ExternalOrderGroup);
            await Groups.RemoveFromGroupAsync(Context.ConnectionId, PreOrderGroup);
            await Groups.RemoveFromGroupAsync(Context.ConnectionId, QuavonoGroup);

            if (!string.IsNullOrEmpty(terminalId))
            {
                await Groups.RemoveFromGroupAsync(Context.ConnectionId, terminalId);
            }

            await _terminalService.SetInactive(Context.ConnectionId);

            // Runs when the terminal-id header carried any value, and removes that device from the
            // in-memory store.
            if (terminalId.Any())
            {
                var terminalIdString = terminalId.ToString();
                _deviceStore.RemoveDevice(terminalIdString);
            }

            await base.OnDisconnectedAsync(exception);
        }

        /// <summary>
        /// Joins the TV group and gets initial order data for the caller's IP. The data is
        /// broadcast to all clients, not only the caller.
        /// </summary>
        public async Task TvDeviceConnected()
        {
            await Groups.AddToGroupAsync(Context.ConnectionId, TvGroup);
            var feature = Context.Features.Get<IHttpConnectionFeature>();
            var data = await _signalRClientHandler.TvDeviceConnected(feature?.RemoteIpAddress?.ToString());
            await Clients.All.SendAsync("InitialOrders", data);
        }

        /// <summary>
        /// Same as TvDeviceConnected, but passes the device's display settings to the handler.
        /// </summary>
        public async Task TvDeviceConnectedV2(DisplayOrderSetting displayOrderSetting)
        {
            await Groups.AddToGroupAsync(Context.ConnectionId, TvGroup);
            var feature = Context.Features.Get<IHttpConnectionFeature>();
            var data = await _signalRClientHandler.TvDeviceConnectedV2(displayOrderSetting, feature?.RemoteIpAddress?.ToString());
            await Clients.All.SendAsync("InitialOrders", data);
            _logger.LogInformation("TV device connected {Ip}", feature?.RemoteIpAddress?.ToString());
        }

        /// <summary>
        /// Relays a food point's connection state to every client unchanged.
        /// </summary>
        public Task FoodPointConnectionStateChanged(CompanyConnection foodPointConnection)
        {
            return Clients.All.SendAsync("FoodPointConnectionState", foodPointConnection);
        }


        /// <summary>
        /// Tells every connected client to play a sound; nothing restricts it to the TV group.
        /// </summary>
        public Task PlaySoundOnTv()
        {
            return Clients.All.SendAsync("PlaySound");
        }

        /// <summary>
        /// Marks the caller's connection active through ITerminalService; no reply is sent.
        /// </summary>
        public async Task Ping()
        {
            await _terminalService.SetActive(Context.ConnectionId);
        }
    }


}
