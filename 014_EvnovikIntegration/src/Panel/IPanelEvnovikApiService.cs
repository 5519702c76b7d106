/*
 * Exposes a single cancellable call that fetches QR payment data wrapped in an ApiResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Evnovik.Integration.Panel.Models;

namespace Evnovik.Integration.Panel;

public interface IPanelEvnovikApiService
{
    Task<ApiResult<QrPaymentResponse>> GetQrPaymentAsync(CancellationToken ct = default);
}
