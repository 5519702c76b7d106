/*
 * Contract for the Yumio delivery aggregator. It creates, evaluates, updates and cancels orders
 * there and handles stage-change notifications from it, with results wrapping Yumio response
 * models.
 */
using Evnovik.Integration.Yumio.Models;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.DeliveryAggregators
{
    public interface IYumioDeliveryAggregatorService
    {
        Task<Result<YumioCreatedOrderResponse>> CreateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct);

        /// <summary>
        /// There are two evaluation entry points: one builds from an order-creation DTO, the other
        /// takes a dedicated Yumio request DTO.
        /// </summary>
        Task<Result<YumioEvaluationResponse>> Evaluate(IOrderCreateDto orderCreateDto, CancellationToken ct = default);

        Task<Result<YumioEvaluationResponse>> EvaluateAsync(YumioEvaluateRequestDto request, CancellationToken ct = default);

        Task<Result<YumioCreatedOrderResponse>> UpdateAsync(UpdatedOrderResponse updatedOrderResponse, DeliveryAggregatorDto requestNoor, CancellationToken ct);

        /// <summary>
        /// Cancellation is keyed by the local order id and returns a bare Result.
        /// </summary>
        Task<Result> CancelAsync(int orderId, CancellationToken ct);

        Task HandleStageChanged(AggregatorDeliveryStatusChangedDto deliveryStatusChangedDto);
    }
}
