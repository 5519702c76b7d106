/*
 * Answers a GET "status" request with a DTO built from two flags read off the injected RelayStore,
 * returned as 200 OK.
 */
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    public class RelayController : BaseController
    {
        private readonly RelayStore _relayStore;

        public RelayController(RelayStore relayStore)
        {
            _relayStore = relayStore;
        }

        [HttpGet("status")]
        public IActionResult GetStatus()
        {
            // Both flags are read from the store on each request, so the response reflects the
            // store's state at that moment.
            return Ok(new RelayConrollerStatusDto
            {
                IsConfigured = _relayStore.IsConfigured,
                IsOpen = _relayStore.IsOpen
            });
        }
    }
}
