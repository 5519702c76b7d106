using TelviDor.Domain.Entities;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi
{
    /// <summary>
    /// Реестр ключей API Yandex.Maps.
    /// </summary>
    public interface IYandexTokenPool
    {
        /// <summary>
        /// Ключ для запроса указанной группы.
        /// </summary>
        Task<string> GetTokenAsync(YandexMapTokenType type, CancellationToken ct = default);

        /// <summary>Успешный ответ по ключу.</summary>
        Task ReportSuccessAsync(YandexMapTokenType type, string token, CancellationToken ct = default);

        /// <summary>Ключ упёрся в лимит запросов.</summary>
        Task ReportRateLimitedAsync(YandexMapTokenType type, string token, CancellationToken ct = default);
    }
}
