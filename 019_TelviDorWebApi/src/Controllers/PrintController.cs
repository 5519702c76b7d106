/*
 * Relays bar-code print requests to every CommonHub client as a PrintBarCode message. The API
 * itself prints nothing.
 */
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using TelviDor.Shared.Request;

namespace TelviDor.WebApi.Controllers
{
    public class PrintController : BaseController
    {
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<PrintController> _logger;

        public PrintController(
            IHubContext<CommonHub> hubContext,
            ILogger<PrintController> logger)
        {
            _hubContext = hubContext;
            _logger = logger;
        }

        [HttpPut("bar-code")]
        public IActionResult PrintBarCodeItem([FromBody] BarCodeRequest barCodeRequest)
        {
             
                // SendAsync is not awaited, so the action answers 200 without waiting for
                // delivery, and a send failure never reaches the caller.
                _hubContext.Clients.All.SendAsync("PrintBarCode", barCodeRequest);
             

            return Ok();
        }
    }
}
