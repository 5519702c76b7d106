// Stand-in for Qrchik, the QR payment service (prefix /qrchik): POST restaurant/external/table keeps the table's order
// and answers {payload: {long_url}} pointing at GET /qrchik/pay/{orderSyncId}, which gives that order back
// (GET restaurant/external/table gives all). The web socket /qrchik/ws stays open; POST /qrchik/push sends its body
// (e.g. {"Type": "OrderPaymentAdded", "Data": {"OrderId": 1, "Amount": 1000, "PaymentMethodId": 1}}) to every socket.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class Qrchik
{
    public static void MapQrchik(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var sockets = new ConcurrentDictionary<WebSocket, byte>();
        const string tables = "qrchik/restaurant/external/table";
        app.MapPost("/" + tables, async (HttpRequest request) =>
        {
            var body = await Store.ReadBody(request);
            store.Add(tables, body?.DeepClone());
            var url = $"{request.Scheme}://{request.Host}/qrchik/pay/{body?["orderSyncId"]}";
            return Results.Json(new JsonObject { ["payload"] = new JsonObject { ["long_url"] = url, ["short_url"] = null }, ["error"] = null });
        });
        app.MapGet("/" + tables, () => Results.Json(new JsonArray(store.Get(tables).Select(n => n?.DeepClone()).ToArray())));
        app.MapGet("/qrchik/pay/{orderSyncId}", (string orderSyncId) =>
            store.Get(tables).LastOrDefault(t => (string)t?["orderSyncId"] == orderSyncId) is { } table ? Results.Json(table) : Results.NotFound());
        app.Map("/qrchik/ws", async (HttpContext context) =>
        {
            if (!context.WebSockets.IsWebSocketRequest) { context.Response.StatusCode = 400; return; }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            sockets[socket] = 0;
            var buffer = new byte[4096];
            try
            {
                while (socket.State == WebSocketState.Open)
                    if ((await socket.ReceiveAsync(buffer, context.RequestAborted)).MessageType == WebSocketMessageType.Close) break;
            }
            finally { sockets.TryRemove(socket, out _); }
        });
        app.MapPost("/qrchik/push", async (HttpRequest request) =>
        {
            var text = (await Store.ReadBody(request))?.ToJsonString() ?? "";
            foreach (var socket in sockets.Keys)
                await socket.SendAsync(System.Text.Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, request.HttpContext.RequestAborted);
            return Results.Ok(new { sent = sockets.Count });
        });
    }
}
