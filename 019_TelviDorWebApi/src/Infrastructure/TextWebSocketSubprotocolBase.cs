/*
 * Shared behaviour for text subprotocols: sending encodes a string as UTF-8 and passes the bytes
 * to a caller-supplied send delegate, while reading returns the received text unchanged.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Infrastructure
{
    internal abstract class TextWebSocketSubprotocolBase
    {
        public virtual Task SendAsync(string message,
            Func<byte[], CancellationToken, Task> sendMessageBytesAsync, CancellationToken cancellationToken)
        {
            var messageBytes = Encoding.UTF8.GetBytes(message);
            return sendMessageBytesAsync(messageBytes, cancellationToken);
        }

        public virtual string Read(string webSocketMessage)
        {
            return webSocketMessage;
        }
    }
}
