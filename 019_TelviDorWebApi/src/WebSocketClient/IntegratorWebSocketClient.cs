/*
 * Keeps one auto-reconnecting WebSocket to the Qrchik server and turns its JSON messages into
 * order operations. StartAsync reads the first QrchikSettings row, builds the connection with org
 * and bearer headers, and wires up message handling; StopAsync tears it down, and ReconnectAsync
 * runs both so that fresh database settings take effect. Incoming messages run one at a time
 * through HandleMessageAsync, which reads the Type field and dispatches to the payment or
 * close-order logic inside a fresh DI scope. _settings and _client are shared across all these
 * calls.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models.Integrator;
using TelviDor.WebApi.Services;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Websocket.Client;

namespace TelviDor.WebApi.WebSocketClient;

/// <summary>
/// Клиент WebSocket подключений к Qrchik для приёма событий
/// OrderPaymentAdded и OrderClosed.
/// </summary>
public class IntegratorWebSocketClient : IDisposable
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ILogger<IntegratorWebSocketClient> _logger;
    /// <summary>
    /// Null before StartAsync reaches its configuration step and again after StopAsync; IsConnected
    /// reports false while it is null.
    /// </summary>
    private Websocket.Client.WebsocketClient? _client;
    private bool _disposed;
    /// <summary>
    /// Tail of the processing chain: every incoming message continues from it and then replaces it,
    /// so it points to the most recently queued handler.
    /// </summary>
    private Task _messageChain = Task.CompletedTask;
    /// <summary>
    /// Snapshot from the last LoadSettingsAsync call; each load replaces it, with null when the
    /// table is empty, and OrgId reads from it.
    /// </summary>
    private QrchikSetting? _settings;

    public bool IsConnected => _client?.IsRunning ?? false;
    public string? OrgId => _settings?.OrgId;

    public IntegratorWebSocketClient(
        IServiceScopeFactory serviceScopeFactory,
        ILogger<IntegratorWebSocketClient> logger)
    {
        _serviceScopeFactory = serviceScopeFactory;
        _logger = logger;
    }

    /// <summary>
    /// Загрузить настройки из базы данных
    /// </summary>
    public async Task<bool> LoadSettingsAsync()
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
        
        // The row is loaded untracked and kept in _settings, which outlives this scope and its
        // DbContext.
        _settings = await dbContext.QrchikSettings.AsNoTracking().FirstOrDefaultAsync();

        // True only when a row exists, is active and has a non-blank WebSocketUrl; _settings is
        // stored even when this returns false.
        return _settings != null && _settings.IsActive && !string.IsNullOrWhiteSpace(_settings.WebSocketUrl);
    }

    /// <summary>
    /// Запустить WebSocket-соединение
    /// </summary>
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Because settings are reloaded on every start, ReconnectAsync picks up changed database
        // values.
        var loaded = await LoadSettingsAsync();
        if (!loaded)
        {
            _logger.LogInformation("Qrchik WebSocket client is disabled or not configured in database");
            // A disabled or unconfigured client returns without an exception and leaves _client as
            // it was.
            return;
        }

        _logger.LogInformation("Starting Qrchik WebSocket client, URL: {Url}, OrgId: {OrgId}", 
            _settings!.WebSocketUrl, _settings.OrgId);

        try
        {
            // The Uri constructor throws on a malformed URL; the catch below logs that and
            // rethrows it.
            var uri = new Uri(_settings.WebSocketUrl!);

            // Configure the WebSocket factory with authentication headers
            Func<ClientWebSocket> factory = () =>
            {
                // The factory runs for the first connection and for every reconnection, reading
                // _settings at that moment.
                var clientWebSocket = new ClientWebSocket();
                // Each header is sent only when its value is not blank; without a token, no
                // Authorization header is added at all.
                if (!string.IsNullOrWhiteSpace(_settings.OrgId))
                {
                    clientWebSocket.Options.SetRequestHeader("X-Org-Id", _settings.OrgId);
                }
                if (!string.IsNullOrWhiteSpace(_settings.Token))
                {
                    clientWebSocket.Options.SetRequestHeader("Authorization", $"Bearer {_settings.Token}");
                }
                return clientWebSocket;
            };

            // Per the Websocket.Client library: with no message received for 30 seconds it
            // reconnects, and after a connection error it waits 5 seconds before retrying.
            _client = new Websocket.Client.WebsocketClient(uri, factory)
            {
                ReconnectTimeout = TimeSpan.FromSeconds(30),
                ErrorReconnectTimeout = TimeSpan.FromSeconds(5)
            };

            // Обработка переподключения
            _client.ReconnectionHappened.Subscribe(info =>
            {
                _logger.LogInformation("Qrchik WebSocket reconnection happened, type: {Type}", info.Type);
            });

            // Обработка отключения
            _client.DisconnectionHappened.Subscribe(info =>
            {
                // This handler only logs the disconnection; any reconnection is left to the client
                // library.
                _logger.LogWarning("Qrchik WebSocket disconnected, type: {Type}, reason: {CloseStatusDescription}", 
                    info.Type, info.CloseStatusDescription);
            });

            // Обработка входящих сообщений
            _client.MessageReceived.Subscribe(msg =>
            {
                // Each message is queued on the thread pool behind the previous one without
                // awaiting, so messages are processed one at a time in arrival order.
                _messageChain = _messageChain.ContinueWith(_ => HandleMessageAsync(msg.Text), TaskScheduler.Default).Unwrap();
            });

            // The subscriptions are attached before Start, so messages that arrive right after the
            // connection opens still reach the handler.
            await _client.Start();
            _logger.LogInformation("Qrchik WebSocket client started successfully");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to start Qrchik WebSocket client");
            // Rethrown after logging, so the caller of StartAsync or ReconnectAsync sees the
            // failure.
            throw;
        }
    }

    /// <summary>
    /// Остановить WebSocket-соединение
    /// </summary>
    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // With no client this does nothing; otherwise the client is closed, disposed and cleared,
        // so the next StartAsync builds a new one.
        if (_client != null)
        {
            _logger.LogInformation("Stopping Qrchik WebSocket client");
            await _client.Stop(WebSocketCloseStatus.NormalClosure, "Application shutdown");
            _client.Dispose();
            _client = null;
        }
    }

    /// <summary>
    /// Переподключиться к серверу
    /// </summary>
    public async Task ReconnectAsync(CancellationToken cancellationToken = default)
    {
        // Stop always runs before Start, so only one client exists at a time; if the reloaded
        // settings are now disabled, the client simply stays stopped.
        await StopAsync(cancellationToken);
        await StartAsync(cancellationToken);
    }

    /// <summary>
    /// Обработка входящего сообщения
    /// </summary>
    private async Task HandleMessageAsync(string? message)
    {
        // Empty or whitespace frames, and binary frames whose Text is null, are dropped silently.
        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        try
        {
            _logger.LogDebug("Qrchik message received: {Message}", message);

            // Сначала десериализуем только для получения Type
            var baseMessage = JsonConvert.DeserializeObject<IntegratorMessage>(message);
            
            // A message without a Type cannot be routed, so it is logged and dropped.
            if (baseMessage == null || string.IsNullOrWhiteSpace(baseMessage.Type))
            {
                _logger.LogWarning("Invalid Qrchik message format: {Message}", message);
                return;
            }

            // A new scope per message gives each handler its own scoped services.
            using var scope = _serviceScopeFactory.CreateScope();
            var orderHandler = scope.ServiceProvider.GetRequiredService<IIntegratorOrderHandler>();

            // The string switch matches Type exactly and case-sensitively; each branch
            // deserializes the full JSON again into its own typed form.
            switch (baseMessage.Type)
            {
                case "OrderPaymentAdded":
                    await HandlePaymentAddedAsync(message, orderHandler);
                    break;

                case "OrderClosed":
                    // IVCRManager is resolved only for OrderClosed, from the same per-message
                    // scope as the order handler.
                    await HandleOrderClosedAsync(message, orderHandler, scope.ServiceProvider.GetRequiredService<IVCRManager>());
                    break;

                default:
                    _logger.LogWarning("Unknown Qrchik message type: {Type}", baseMessage.Type);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any exception, including malformed JSON, is logged and swallowed here, so it ends
            // only this message's handling and the next queued message still runs.
            _logger.LogError(ex, "Error handling Qrchik message: {Message}", message);
        }
    }

    /// <summary>
    /// Обработка маркера оплаты (OrderPaymentAdded)
    /// </summary>
    private async Task HandlePaymentAddedAsync(string message, IIntegratorOrderHandler handler)
    {
        // When Data is missing or null, the method stops here with a warning and attempts no
        // payment.
        var paymentMessage = JsonConvert.DeserializeObject<IntegratorMessage<IntegratorPaymentData>>(message);
        
        if (paymentMessage?.Data == null)
        {
            _logger.LogWarning("Invalid payment message data: {Message}", message);
            return;
        }

        var data = paymentMessage.Data;
        
        _logger.LogInformation(
            "Processing OrderPaymentAdded: OrderId={OrderId}, Amount={Amount}, PaymentMethodId={PaymentMethodId}",
            data.OrderId, data.Amount, data.PaymentMethodId);

        // The deserialized values go to the handler without any checks here; a failed result is
        // only logged, not retried.
        var result = await handler.AddPaymentToOrder(
            data.OrderId, 
            data.Amount, 
            data.PaymentMethodId);

        if (!result.IsSuccess)
        {
            _logger.LogWarning("Failed to add payment: {Message}", result.Message);
        }
    }

    /// <summary>
    /// Обработка закрытия заказа (OrderClosed)
    /// </summary>
    private async Task HandleOrderClosedAsync(string message, IIntegratorOrderHandler handler, IVCRManager vcrManager)
    {
        var closeMessage = JsonConvert.DeserializeObject<IntegratorMessage<IntegratorCloseOrderData>>(message);
        
        // When Data is missing or null, the method stops with a warning; neither the close nor the
        // sale is attempted.
        if (closeMessage?.Data == null)
        {
            _logger.LogWarning("Invalid close order message data: {Message}", message);
            return;
        }

        var data = closeMessage.Data;
        
        _logger.LogInformation(
            "Processing OrderClosed: OrderId={OrderId}, WorkerId={WorkerId}",
            data.OrderId, data.WorkerId);

        // The order must close successfully before the register sale is tried; on failure the
        // method returns early and no sale is made.
        var result = await handler.CloseOrder(data.OrderId, data.WorkerId);

        if (!result.IsSuccess)
        {
            _logger.LogWarning("Failed to close order: {Message}", result.Message);
            return;
        }

        // The closed order's receipt goes to the register set for orders closed from outside; a
        // failed sale is logged only.
        var sale = await vcrManager.SaleFromExternal(data.OrderId);
        if (!sale.Success)
        {
            _logger.LogWarning("Failed to send order {OrderId} to the register: {Error}", data.OrderId, sale.Error);
        }
    }

    public void Dispose()
    {
        // The flag turns repeated Dispose calls into no-ops; the client is disposed directly,
        // without the normal-closure Stop that StopAsync sends.
        if (_disposed) return;
        _disposed = true;
        _client?.Dispose();
    }
}
