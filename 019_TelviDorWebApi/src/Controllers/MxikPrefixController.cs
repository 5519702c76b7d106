/*
 * Serves the MXIK prefix cache over HTTP. A POST asks IMxikCacheService to reload its data from
 * the outside source, and a GET returns the cached prefixes.
 */
using System.Threading.Tasks;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace TelviDor.WebApi.Controllers
{
    public class MxikPrefixController : BaseController
    {
        private readonly IMxikCacheService _mxikCacheService;
 
        public MxikPrefixController(
            IMxikCacheService mxikCacheService)
        {
            _mxikCacheService = mxikCacheService;
        }

        [HttpPost]
        public async Task<IActionResult> LoadMixk()
        {
            var result = await _mxikCacheService.LoadMxikDataFromWebEvnovik();
            // Success returns 200 and failure returns 400, both carrying the same Result body.
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }
        
        [HttpGet("all")]
        public async Task<IActionResult> GetMxiks()
        {
            var res = await _mxikCacheService.GetMxikPrefixes();
            return Ok(res);
        }
    }
}
