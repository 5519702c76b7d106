/*
 * Manages semi-products under the base path semiproduct, which is set once in the constructor.
 * Reads return the full list or a searched page. Create and Update send the DTO as JSON to the
 * same path with POST or PUT and return the Result from the body. Delete answers with
 * Result.Success on any 2xx status and parses the body only on failure.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class SemiProductApiService : ISemiProductApiService
    {
        private readonly TelviDorHttpClient _client;
        public string BaseUrl { get; }

        public SemiProductApiService(TelviDorHttpClient httpClient)
        {
            BaseUrl = "semiproduct";
            _client = httpClient;
        }

        public async Task<IEnumerable<SemiProductDto>> GetAll()
        {
            // This read is unpaged, so the whole list comes back in one response.
            var url = BaseUrl + "/all";
            return await _client.GetAsync<IEnumerable<SemiProductDto>>(url);
        }

        public async Task<Result> Create(SemiProductDto model)
        {
            var url = BaseUrl + "/";
            StringContent content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, content);
            string resultString = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<Result>(resultString);
        }

        public async Task<Result> Update(SemiProductDto model)
        {
            // The path has no id, so the semi-product to change can only be identified from the
            // DTO's own fields.
            var url = BaseUrl + "/";
            StringContent content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, content);
            string resultString = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<Result>(resultString);
        }

        public async Task<Result> Delete(int id)
        {
            // For example, id 7 gives semiproduct/7/.
            var url =  BaseUrl + $"/{id}/";
            var response = await _client.DeleteAsync(url);
            // The body is read before the status check but is used only when the status is not a
            // success.
            var resultString = await response.Content.ReadAsStringAsync();
            return response.IsSuccessStatusCode
            ? Result.Success
            : JsonConvert.DeserializeObject<Result>(resultString);
        }

        public async Task<PaginationObject<SemiProductDto>> Get(int currentPage, int pageSize, string searchingString)
        {
            // A null search string becomes an empty parameter; the text is escaped.
            var url = BaseUrl + $"/?currentPage={currentPage}&pageSize={pageSize}&searchingString={System.Uri.EscapeDataString(searchingString ?? string.Empty)}";
            return await _client.GetAsync<PaginationObject<SemiProductDto>>(url);
        }
    }
}
