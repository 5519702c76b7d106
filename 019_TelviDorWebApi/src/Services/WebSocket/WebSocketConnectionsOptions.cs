using TelviDor.WebApi.Infrastructure;
using System.Collections.Generic;

namespace TelviDor.WebApi.Services.WebSocket
{
    public class WebSocketConnectionsOptions
    {
        /// <summary>
        /// Subprotocols a client may ask for; the first one the client names wins.
        /// </summary>
        public IList<ITextWebSocketSubprotocol> SupportedSubProtocols { get; set; } = new List<ITextWebSocketSubprotocol>();

        /// <summary>
        /// Used when the client names none of the supported subprotocols.
        /// </summary>
        public ITextWebSocketSubprotocol DefaultSubProtocol { get; set; }

        public int ReceivePayloadBufferSize { get; set; } = 4 * 1024;
    }
}
