/*
 * Answers a GET with a fixed greeting text wrapped in a 200 OK response.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    public class HelloController : ControllerBase
    {
        [HttpGet]
        public IActionResult Index()
        {
            return Ok("Hello from EvnoVik");
        }
    }
}
