/*
 * Declares async management of YandexMapToken records: listing, create, update and delete, plus
 * counter reset and disabled toggling by id.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IYandexMapTokenApiService
    {
        Task<List<YandexMapToken>> GetAllYandexTokens();
        /// <summary>
        /// Reset and toggle return the token entity itself rather than a Result.
        /// </summary>
        Task<YandexMapToken> ResetCounter(int id);
        Task<YandexMapToken> ToggleDisabled(int id);
        Task<Result> CreateYandexToken(YandexMapToken yandexMapToken);
        Task<Result> UpdateYandexToken(YandexMapToken yandexMapToken);
        Task<Result> DeleteYandexToken(int id);
    }

}
