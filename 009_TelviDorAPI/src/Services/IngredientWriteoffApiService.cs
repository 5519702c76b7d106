using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace TelviDor.API.Services
{
    /// <summary>
    /// Client for ingredient write-off endpoints; every call goes through the shared
    /// TelviDorHttpClient, so base address and headers come from there.
    /// </summary>
    public class IngredientWriteoffApiService : IIngredientWriteoffApiService
    {
        private readonly TelviDorHttpClient _client;

        public IngredientWriteoffApiService(TelviDorHttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Body is the DTO as JSON; the reply body is parsed as a Result whatever the status code,
        /// so a non-JSON error body throws and an empty one yields null.
        /// </summary>
        public async Task<Result> Create(IngredientWriteoffDto inventoryWriteoffDto)
        {
            string url = "IngredientWriteoff/";
            var data = new StringContent(JsonConvert.SerializeObject(inventoryWriteoffDto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        public async Task<Result> WriteoffByProductId(WriteoffByProductRequest writeoffByProductRequest)
        {
            // The route is fixed; the product to write off travels only in the request body.
            string url = $"IngredientWriteoff/by-product";
            var data = new StringContent(JsonConvert.SerializeObject(writeoffByProductRequest), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        public async Task<bool> Cancel(int id)
        {
            // The write-off id goes in the path; the empty JSON-typed body is sent because PUT
            // carries content.
            string url = $"IngredientWriteoff/{id}/cancel/";
            var data = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, data);

            // Only the status code is reported; any error text in the body is dropped.
            return response.IsSuccessStatusCode;
        }

        public Task<bool> Delete(int id, int workerId) => Cancel(id);

        public async Task<PaginationObject<IngredientWriteoffDto>> GetIngredientsWriteoff(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            // Only the date part of each bound is sent, so times are ignored and a range ending at
            // 12 March 18:40 goes out as 2024/03/12 style. The "/" in the format is quoted, so it
            // stays a literal slash whatever the culture date separator is.
            string url = $"IngredientWriteoff/?from={from.Date:yyyy'/'MM'/'dd}&to={to.Date:yyyy'/'MM'/'dd}&currentPage={currentPage}&pageSize={pageSize}";

            return await _client.GetAsync<PaginationObject<IngredientWriteoffDto>>(url);
        }
    }

    /// <summary>
    /// Shape of the JSON reply from the server-key endpoint; only Key is read.
    /// </summary>
    public class MagicKey
    {
        public string Key { get; set; }
    }
}
