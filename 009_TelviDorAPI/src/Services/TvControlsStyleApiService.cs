/*
 * Reads the control style for a TvType and updates a style through the "tv-style" endpoints, using
 * the client given to the constructor.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Services
{
    public class TvControlsStyleApiService : ITvControlsStyleApiService
    {
        private readonly TelviDorHttpClient _client;
        public TvControlsStyleApiService(TelviDorHttpClient httpClient)
        {
            _client = httpClient;
        }

        public async Task<TvControlsStyle> GetTvControlsStyle(TvType type)
        {
            // A defined enum member is interpolated by its name, not its number, so the path is
            // "tv-style/" followed by that name.
            var url = $"tv-style/{type}";

            var result = await _client.GetAsync<TvControlsStyle>(url);

            return result;
        }

        public async Task<bool> UpdateStyle(TvControlStyleDto style)
        {
            var url = "tv-style/";

            var httpContent = new StringContent(JsonConvert.SerializeObject(style), Encoding.UTF8, "application/json");

            var response = await _client.PutAsync(url, httpContent);


            // The reply body is ignored; the caller learns only whether the status code was a
            // success.
            return response.IsSuccessStatusCode;
        }
    }
}
