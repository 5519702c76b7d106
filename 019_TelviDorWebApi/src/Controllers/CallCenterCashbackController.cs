/*
 * Exposes a POST endpoint that hands the request's cashback token to the call-center cashback
 * service and answers with whatever the service returns.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class CallCenterCashbackController : BaseController
    {
        private readonly ICallCenterCashbackApiService _callCenterCashbackApiService;
        public CallCenterCashbackController(ICallCenterCashbackApiService callCenterCashbackApiService)
        {
            _callCenterCashbackApiService = callCenterCashbackApiService;
        }

        [HttpPost("check-cashback")]
        public async Task<IActionResult> CheckCashbackToken(CashbackToken cashbackToken)
        {
            // The service result goes back unchanged with status 200; there is no try/catch here,
            // so an exception from CheckToken propagates out of the action.
            var result = await _callCenterCashbackApiService.CheckToken(cashbackToken);
            return Ok(result);
        }
    }
}
