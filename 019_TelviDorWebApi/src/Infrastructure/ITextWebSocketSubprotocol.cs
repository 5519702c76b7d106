/*
 * Contract for a text WebSocket subprotocol. SubProtocol names it, SendAsync hands the message as
 * bytes to the supplied send callback, and Read turns a raw message into a string.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Infrastructure
{
    public interface ITextWebSocketSubprotocol
    {
        string SubProtocol { get; }

        Task SendAsync(string message, Func<byte[], CancellationToken, Task> sendMessageBytesAsync, CancellationToken cancellationToken);

        string Read(string rawMessage);
    }
}
