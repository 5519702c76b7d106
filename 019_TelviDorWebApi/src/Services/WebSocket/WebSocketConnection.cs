using TelviDor.WebApi.Infrastructure;
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.WebSocket
{
    /// <summary>
    /// One accepted client socket on /socket; text goes out through the negotiated subprotocol.
    /// </summary>
    public class WebSocketConnection : IDisposable
    {
        private readonly System.Net.WebSockets.WebSocket _webSocket;
        private readonly ITextWebSocketSubprotocol _subProtocol;
        private readonly int _receivePayloadBufferSize;
        // A WebSocket allows one send at a time; broadcasts and replies may overlap.
        private readonly SemaphoreSlim _sendLock = new(1, 1);

        public Guid Id { get; } = Guid.NewGuid();

        public WebSocketConnection(System.Net.WebSockets.WebSocket webSocket, ITextWebSocketSubprotocol subProtocol, int receivePayloadBufferSize)
        {
            _webSocket = webSocket;
            _subProtocol = subProtocol;
            _receivePayloadBufferSize = receivePayloadBufferSize;
        }

        public async Task SendAsync(string message)
        {
            if (_webSocket.State != WebSocketState.Open)
                return;

            await _sendLock.WaitAsync();
            try
            {
                await _subProtocol.SendAsync(message, (bytes, token) =>
                    _webSocket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, token), CancellationToken.None);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        /// <summary>
        /// Hands every text message to onText until the client closes the socket.
        /// </summary>
        public async Task ReceiveMessagesUntilCloseAsync(Func<string, Task> onText)
        {
            var buffer = new byte[_receivePayloadBufferSize];
            var builder = new StringBuilder();
            while (_webSocket.State == WebSocketState.Open)
            {
                var result = await _webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await _webSocket.CloseAsync(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure, result.CloseStatusDescription, CancellationToken.None);
                    break;
                }

                if (result.MessageType != WebSocketMessageType.Text)
                    continue;

                builder.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                if (result.EndOfMessage)
                {
                    var message = _subProtocol.Read(builder.ToString());
                    builder.Clear();
                    await onText(message);
                }
            }
        }

        public void Dispose()
        {
            _webSocket.Dispose();
        }
    }
}
