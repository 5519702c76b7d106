/*
 * Subscribes to synchronization websocket messages.
 */
namespace TelviDor.WebApi.Services.WebSocket.Handlers
{
    public interface ISynchronizationWebsocketRequestHandler
    {
        void SubscribeWebSocketMessages();
    }
}
