/*
 * Declares one call that asks Qrchik for a precheck URL, wrapped in ApiResult.
 */
using Evnovik.Integration.Qrchik.Models;

namespace Evnovik.Integration.Qrchik;

public interface IQrchikApiService
{
    Task<ApiResult<QrchikPrecheckResponse>> GetPrecheckUrlAsync(QrchikPrecheckRequest request, CancellationToken ct = default);
}
