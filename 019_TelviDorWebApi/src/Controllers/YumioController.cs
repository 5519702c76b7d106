/*
 * Exposes HTTP actions for the Yumio delivery aggregator. Price evaluation goes straight to the
 * Yumio-specific service, and its result is rewrapped as a DeliveryEvaluationResponse. Reorder,
 * detail and cancel fetch the Yumio provider from the aggregator factory and pass its result
 * through unchanged. Every action forwards the request's cancellation token and answers 200 on
 * success or 400 on failure.
 */
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    public class YumioController : BaseController
    {
        private readonly Services.DeliveryAggregator.IDeliveryAggregatorFactory _aggregatorFactory;
        private readonly DeliveryAggregators.IYumioDeliveryAggregatorService _yumioService;

        public YumioController(
            Services.DeliveryAggregator.IDeliveryAggregatorFactory aggregatorFactory,
            DeliveryAggregators.IYumioDeliveryAggregatorService yumioService)
        {
            _aggregatorFactory = aggregatorFactory;
            _yumioService = yumioService;
        }

        /// <summary>
        /// Resolves the provider by the Yumio enum value on every call; all three order actions
        /// share this path.
        /// </summary>
        private Services.DeliveryAggregator.IDeliveryAggregatorProvider GetProvider()
            => _aggregatorFactory.GetProvider(TelviDor.Domain.Enumerations.DeliveryAggregatorType.Yumio);

        [HttpPost("evaluate")]
        public async Task<IActionResult> Evaluate(YumioEvaluateRequestDto request, CancellationToken ct)
        {
            var result = await _yumioService.EvaluateAsync(request, ct);
            // A failed evaluation keeps its error code and message but is rewrapped in the
            // response type, so clients see one shape on both outcomes.
            if (!result.IsSuccess)
                return BadRequest(Result<DeliveryEvaluationResponse>.CreateFail(result.ErrorCode, result.Message));

            // Only the evaluated price is carried over, as TotalDeliveryPrice.
            return Ok(Result<DeliveryEvaluationResponse>.CreateSuccess(new DeliveryEvaluationResponse
            {
                TotalDeliveryPrice = result.Value.Price,
            }));
        }

        [HttpPost("reorder")]
        public async Task<IActionResult> Reorder(int orderId, CancellationToken ct)
        {
            // orderId is not in the route template, so it is bound from the request values; the
            // provider's result object is returned as-is in both branches.
            var result = await GetProvider().ReorderAsync(orderId, ct);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpGet("detail")]
        public async Task<IActionResult> GetDetail(int orderId, CancellationToken ct)
        {
            var result = await GetProvider().GetDetailAsync(orderId, ct);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpPost("cancel")]
        public async Task<IActionResult> Cancel(int orderId, CancellationToken ct)
        {
            var result = await GetProvider().CancelAsync(orderId, ct);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }
    }
}
