/*
 * SignalR hub for kiosks that holds only a logger. Its connect handler defers entirely to the base
 * Hub, and it declares no client-callable methods.
 */
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Hubs
{
    public class KioskHub : Hub
    {
        private readonly ILogger<KioskHub> _logger;

        public KioskHub(ILogger<KioskHub> logger)
        {
            _logger = logger;
        }


        public override Task OnConnectedAsync()
        {
            return base.OnConnectedAsync();
        }

    }
}
