/*
 * Declares the contract for orders handled through an outside delivery service: creating,
 * evaluating, updating, reordering, reading details, cancelling, and reacting to stage changes.
 * Most calls return a Result wrapper, and most accept a cancellation token.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models.Noor;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Noor
{
    public interface INoorDeliveryAggregator
    {
        Task<Result<NoorOrderCreatedResponse>> CreateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct);
        /// <summary>
        /// The two Evaluate overloads take either a full order or a separate evaluate request, and
        /// neither accepts a cancellation token.
        /// </summary>
        Task<Result> Evaluate(IOrderCreateDto orderCreateDto);
        Task<Result> Evaluate(NoorEvaluateRequestDto request);
        Task HandleStageChanged(AggregatorDeliveryStatusChangedDto noorStatusChangedDto);
        Task<Result<ReOrderNoorResponse>> ReorderAsync(int orderId, CancellationToken ct);
        Task<Result<NoorOrderCreatedResponse>> UpdateAsync(Telvidor.Application.Contract.Models.UpdatedOrderResponse updatedOrderResponse, DeliveryAggregatorDto requestNoor, CancellationToken ct);
        Task<Result<NoorOrderDto>> GetNoorDetail(int orderId, CancellationToken ct);
        Task<Result> CancelNoor(int orderId, CancellationToken ct);
    }
}
