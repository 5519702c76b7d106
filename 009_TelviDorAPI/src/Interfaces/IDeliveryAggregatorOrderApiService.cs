/*
 * Declares per-aggregator order calls for Yumio and Noor. Evaluation takes a provider-specific
 * request DTO, while cancel, reorder and detail take an order id. Every call returns a Result, so
 * callers check the outcome before using any payload.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IDeliveryAggregatorOrderApiService
    {
        Task<Result<DeliveryEvaluationResponse>> EvaluateYumioOrder(YumioEvaluateRequestDto request);
        Task<Result> CancelYumio(int orderId);

        Task<Result<NoorEvaluationResponse>> EvaluateNoorOrder(NoorEvaluateRequestDto request);
        Task<Result<ReOrderNoorResponse>> NoorReorder(int orderId);
        Task<Result<NoorOrderDto>> GetNoorOrderDetail(int orderId);
        Task<Result> CancelNoor(int orderId);
    }
}
