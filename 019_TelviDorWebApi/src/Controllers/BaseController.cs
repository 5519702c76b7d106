/*
 * Gives every derived API controller the route prefix /api/v1/{controller name} and API-controller
 * binding behaviour. It adds helpers that read the worker id and terminal token from the current
 * request and resolve the synchronization model creator per request.
 */
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    [ApiController]
    [Route("/api/v1/[controller]")]
    public class BaseController : ControllerBase
    {
        protected int GetWorkerIdFromRequestHeader()
        {
            return Request.GetWorkerId();
        }

        protected string GetTerminalToken()
        {
            return Request.GetTerminalToken();
        }

        /// <summary>
        /// The request's collector of synchronization (call-centre) models.
        /// </summary>
        protected ISynchronizationModelCreator SynchronizationModelCreator =>
            HttpContext.RequestServices.GetRequiredService<ISynchronizationModelCreator>();
    }
}
