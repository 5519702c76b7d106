/*
 * Wraps each outgoing text in a small JSON object holding the original message and a UTC send
 * time, then hands that JSON to the base UTF-8 sending; reading stays a pass-through.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Infrastructure
{
    internal class JsonWebSocketSubprotocol : TextWebSocketSubprotocolBase, ITextWebSocketSubprotocol
    {
        public string SubProtocol => "aspnetcore-ws.json";

        public override Task SendAsync(string message,
            Func<byte[], System.Threading.CancellationToken, Task> sendMessageBytesAsync,
            System.Threading.CancellationToken cancellationToken)
        {
            var messageInJson = JsonConvert.SerializeObject(new { message = message, sentAt = DateTime.UtcNow });
            return base.SendAsync(messageInJson, sendMessageBytesAsync, cancellationToken);
        }
    }
}
