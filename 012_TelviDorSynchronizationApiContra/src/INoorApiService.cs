/*
 * Declares the Noor delivery calls: evaluating a request, then creating, updating, re-ordering,
 * reading and cancelling an order. Each returns a ResponseResult wrapper, and every call after
 * creation addresses the order by its int onlineOrderId.
 */
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.Noor;

namespace TelviDor.Synchronization.Api.Contracts
{
    public interface INoorApiService
    {
        /// <summary>
        /// The only call here without a CancellationToken; it takes the same NoorEvalRequest shape
        /// that CreateNoorOrder and UpdateNoorOrder send.
        /// </summary>
        Task<ResponseResult<NoorEvalResponse>> EvaluateNoorOrder(NoorEvalRequest noorEvalRequest);
        Task<ResponseResult<NoorOrderCreatedResponse>> NoorReOrder(int onlineOrderId, System.Threading.CancellationToken cancellationToken);
        Task<ResponseResult<NoorOrderCreatedResponse>> CreateNoorOrder(NoorEvalRequest noorEvalRequest, System.Threading.CancellationToken cancellationToken);
        Task<ResponseResult<NoorOrderUpdatedResponse>> UpdateNoorOrder(int onlineOrderId, NoorEvalRequest noorUpdatedOrderRequest, System.Threading.CancellationToken cancellationToken);
        Task<ResponseResult<NoorDetailDto>> GetNoorDetail(int onlineOrderId, System.Threading.CancellationToken cancellationToken);
        Task<ResponseResult> CancelNoor(int onlineOrderId, System.Threading.CancellationToken cancellationToken);
    }
}
