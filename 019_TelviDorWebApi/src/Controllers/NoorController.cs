/*
 * Passes Noor delivery requests through over HTTP. Each action hands its input and the request's
 * cancellation token to INoorDeliveryAggregator, then returns the result body with 200 when
 * IsSuccess is set and 400 otherwise.
 */
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Services.Noor;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    public class NoorController : BaseController
    {
        private readonly INoorDeliveryAggregator _deliveryAggregator;

        public NoorController(INoorDeliveryAggregator deliveryAggregator)
        {
            _deliveryAggregator = deliveryAggregator;
        }

        // What ApiClient.EvaluateNoorOrder sends; a whole order is quoted by DeliveryAggregator/Noor/evaluate.
        [HttpPost("evaluate")]
        public async Task<IActionResult> Evaluate(NoorEvaluateRequestDto request)
        {
            var result =
                await _deliveryAggregator.Evaluate(request);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }
        /// <summary>
        /// This action shares the name Evaluate with the one above. Routing tells them apart by the
        /// reorder path, and the order id goes to ReorderAsync.
        /// </summary>
        [HttpPost("reorder")]
        public async Task<IActionResult> Evaluate(int orderId, CancellationToken cancellation)
        {
            var result =
                await _deliveryAggregator.ReorderAsync(orderId, cancellation);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }
        /// <summary>
        /// Reads the Noor delivery detail for the order id given in the query string.
        /// </summary>
        [HttpGet("detail")]
        public async Task<IActionResult> GetNoorDetail(int orderId, CancellationToken cancellationToken)
        {
            var result =
                await _deliveryAggregator.GetNoorDetail(orderId, cancellationToken);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }
        /// <summary>
        /// Asks the aggregator to cancel the Noor delivery for the given order. If that fails, the
        /// failure reason comes back in a 400 body.
        /// </summary>
        [HttpPost("cancel")]
        public async Task<IActionResult> Cancel(int orderId, CancellationToken cancellationToken)
        {
            var result =
                await _deliveryAggregator.CancelNoor(orderId, cancellationToken);

            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }
    }
}
