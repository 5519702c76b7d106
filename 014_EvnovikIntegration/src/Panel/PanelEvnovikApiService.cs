using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evnovik.Integration.Panel.Models;

namespace Evnovik.Integration.Panel;

/// <summary>
/// Uses the named client "Panel.Evnovik", whose base address is configured at registration.
/// </summary>
internal class PanelEvnovikApiService(IHttpClientFactory clientFactory)
    : GenericApiClient(clientFactory, "Panel.Evnovik"), IPanelEvnovikApiService
{
    /// <summary>
    /// The trailing slash in the path is kept as the panel route expects it.
    /// </summary>
    public Task<ApiResult<QrPaymentResponse>> GetQrPaymentAsync(CancellationToken ct = default) 
        => GetAsync<QrPaymentResponse>("api/app-settings/image/", ct);
}
