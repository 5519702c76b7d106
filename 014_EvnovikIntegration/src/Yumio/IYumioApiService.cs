/*
 * Online order operations: evaluate a request, then create, update or cancel an order by its
 * integer id.
 */
using System.Threading;
using System.Threading.Tasks;
using Evnovik.Integration.Yumio.Models;

namespace Evnovik.Integration.Yumio;

public interface IYumioApiService
{
    Task<ApiResult<YumioEvalResponse>> Eval(YumioEvalRequest yumioEvalRequest, CancellationToken ct = default);
    Task<ApiResult<YumioCreatedOrderResponse>> CreateOrder(YumioCreateOrderRequest request, CancellationToken ct = default);
    /// <summary>
    /// Update reuses the create request type, with the target order identified by onlineOrderId.
    /// </summary>
    Task<ApiResult<YumioCreatedOrderResponse>> UpdateOrder(int onlineOrderId, YumioCreateOrderRequest request, CancellationToken ct = default);
    /// <summary>
    /// Returns a non-generic ApiResult, because cancelling yields no payload.
    /// </summary>
    Task<ApiResult> CancelOrder(int onlineOrderId, CancellationToken ct = default);
}
