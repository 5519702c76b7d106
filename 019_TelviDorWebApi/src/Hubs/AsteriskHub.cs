/*
 * Hub that receives AsteriskCallUp messages and rebroadcasts them, under the same method name, to
 * every client of CommonHub through its hub context. Clients connected only to CommonHub therefore
 * still get call events raised on this hub.
 */
using System.Threading.Tasks;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Models.Request;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Hubs
{
    public class AsteriskHub : Hub
    {
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<AsteriskHub> _logger;

        public AsteriskHub(IHubContext<CommonHub> hubContext, ILogger<AsteriskHub> logger)
        {
            _hubContext = hubContext;
            _logger = logger;
        }

        public async Task AsteriskCallUp(AsteriskCallUp asteriskCallUp)
        {
            await _hubContext.Clients.All.SendAsync("AsteriskCallUp", asteriskCallUp);
        }
    }
}
