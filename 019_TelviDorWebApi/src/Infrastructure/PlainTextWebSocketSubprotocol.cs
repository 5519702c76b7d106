
/*
 * Sends and reads text unchanged, adding only its own subprotocol name.
 */
namespace TelviDor.WebApi.Infrastructure
{
    internal class PlainTextWebSocketSubprotocol : TextWebSocketSubprotocolBase, ITextWebSocketSubprotocol
    {
        public string SubProtocol => "aspnetcore-ws.plaintext";
    }
}
