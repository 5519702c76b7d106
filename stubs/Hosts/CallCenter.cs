// Stand-in for the call-centre server (prefix /callcenter): REST that keeps what the program sends and gives it back,
// and the web socket /callcenter/ws/socket-server/{key}/ that stays open. It keeps every message it is sent
// (GET /callcenter/ws lists them) and answers an order the program sends (MyOrderId with CallCenterFoodPointOrder)
// (also wrapped in "jsonRoot") as the call centre does: {"desktop_id": MyOrderId, "web_order_id": the order's id, a new
// one when it has none}.
// POST /callcenter/push sends its JSON body to every connected socket, e.g. an order for a food point:
// {"org_type": "food_point", "call_center_order_id": 7, "order": [{"id": 7, "customer_phone": "998901112233",
//  "order_type": "deliver", "payment_method": "cash"}], "order_items": [{"product_id": 12, "price": 100, "count": 2, "total": 200}]}
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class CallCenter
{
    public static void MapCallCenter(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var sockets = new ConcurrentDictionary<WebSocket, byte>();
        Task Send(WebSocket socket, string text, CancellationToken ct) =>
            socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, ct);
        app.Map("/callcenter/ws/socket-server/{key}", async (HttpContext context) =>
        {
            if (!context.WebSockets.IsWebSocketRequest) { context.Response.StatusCode = 400; return; }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            sockets[socket] = 0;
            var buffer = new byte[65536];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var received = await socket.ReceiveAsync(buffer, context.RequestAborted);
                    if (received.MessageType == WebSocketMessageType.Close) break;
                    var text = Encoding.UTF8.GetString(buffer, 0, received.Count);
                    JsonNode message;
                    try { message = JsonNode.Parse(text); } catch (System.Text.Json.JsonException) { message = JsonValue.Create(text); }
                    store.Add("ws", message);
                    // An update of an order the call centre has not numbered yet comes wrapped in "jsonRoot".
                    var root = (message as JsonObject)?["jsonRoot"] ?? message as JsonObject;
                    if (root?["MyOrderId"] is { } myOrderId && root["CallCenterFoodPointOrder"] is { } order)
                    {
                        var id = (int?)order["id"] is > 0 and int known ? known : store.NextId();
                        await Send(socket, new JsonObject { ["desktop_id"] = myOrderId.DeepClone(), ["web_order_id"] = id }.ToJsonString(), context.RequestAborted);
                    }
                }
            }
            finally { sockets.TryRemove(socket, out _); }
        });
        app.MapPost("/callcenter/push", async (HttpRequest request) =>
        {
            var text = (await Store.ReadBody(request))?.ToJsonString() ?? "";
            foreach (var socket in sockets.Keys)
                await Send(socket, text, request.HttpContext.RequestAborted);
            return Results.Ok(new { sent = sockets.Count });
        });
        store.MapEcho(app.MapGroup("/callcenter"));
    }
}
