// Stand-in for the call-centre server (prefix /callcenter): REST that keeps what the program sends and gives it back,
// and the web socket /callcenter/ws/socket-server/{key}/ that stays open and answers each message with itself.
using System.Net.WebSockets;

namespace TelviDor.Stubs;

public static class CallCenter
{
    public static void MapCallCenter(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        app.Map("/callcenter/ws/socket-server/{key}", async (HttpContext context) =>
        {
            if (!context.WebSockets.IsWebSocketRequest) { context.Response.StatusCode = 400; return; }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            var buffer = new byte[8192];
            while (socket.State == WebSocketState.Open)
            {
                var received = await socket.ReceiveAsync(buffer, context.RequestAborted);
                if (received.MessageType == WebSocketMessageType.Close) break;
                await socket.SendAsync(buffer.AsMemory(0, received.Count), received.MessageType, received.EndOfMessage, context.RequestAborted);
            }
        });
        store.MapEcho(app.MapGroup("/callcenter"));
    }
}
