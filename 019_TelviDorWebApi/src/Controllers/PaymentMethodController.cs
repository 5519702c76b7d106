/*
 * Exposes payment methods over HTTP by passing each request to the injected payment method
 * service. After each create, update or delete, it broadcasts a PAYMENT_METHOD_CHANGED SignalR
 * message to every connected client so they can refresh their lists. Reads return the service's
 * lists directly, while create and update turn the service Result into a 400 or a 200 response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;

namespace TelviDor.WebApi.Controllers
{
    public class PaymentMethodController : BaseController
    {
        private readonly IPaymentMethodService _paymentMethodService;
        private readonly IHubContext<CommonHub> _hubContext;

        public PaymentMethodController(IPaymentMethodService paymentMethodService, IHubContext<CommonHub> hubContext)
        {
            _paymentMethodService = paymentMethodService;
            _hubContext = hubContext;
        }

        [HttpGet("cashbox")]
        public Task<List<GetPaymentMethodDto>> GetCashboxPaymentMethods()
        {
            return _paymentMethodService.GetcashboxPaymentMethods();
        }

        [HttpGet("all")]
        public Task<List<PaymentMethodDto>> GetAllPaymentMethods()
        {
            return _paymentMethodService.GetPaymentMethods();
        }

        [HttpPost]
        public async Task<IActionResult> CreatePaymentMethod(PaymentMethodDto paymentMethodDto)
        {
            Result result = await _paymentMethodService.CreatePaymentMethod(paymentMethodDto);

            // This is sent before the result is checked, so clients receive it even when the
            // create failed.
            await _hubContext.Clients.All.SendAsync("PAYMENT_METHOD_CHANGED");

            return !result.IsSuccess ? BadRequest(result) : Ok(result);
        }

        [HttpPut]
        public async Task<IActionResult> UpdatePaymentMethod(PaymentMethodDto paymentMethodDto)
        {
            Result result = await _paymentMethodService.UpdatePaymentMethod(paymentMethodDto);

            await _hubContext.Clients.All.SendAsync("PAYMENT_METHOD_CHANGED");

            return !result.IsSuccess ? BadRequest(result) : Ok(result);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeletePaymentMethod(int id)
        {
            // The delete outcome is not inspected, so the response is 204 whenever this call
            // returns without throwing.
            await _paymentMethodService.DeletePaymentMethod(id);

            await _hubContext.Clients.All.SendAsync("PAYMENT_METHOD_CHANGED");

            return NoContent();
        }
    }
}
