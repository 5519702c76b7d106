/*
 * Creates, reads, updates and deletes inventory write-offs under InventoryWriteoff through
 * TelviDorHttpClient. Create and Update send the same DTO to the same path and differ only in verb
 * (POST or PUT), and both return the Result parsed from the body. Delete reports only the status.
 * Reads return a single DTO, its detail lines, or a page of display DTOs.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class InventoryWriteoffApiService : IInventoryWriteoffApiService
    {
        private readonly TelviDorHttpClient _client;
        public InventoryWriteoffApiService(TelviDorHttpClient client) => _client = client;

        public async Task<Result> Create(InventoryWriteoffDto inventoryWriteoffDto)
        {
            var url = "InventoryWriteoff/";
            StringContent content = new StringContent(JsonConvert.SerializeObject(inventoryWriteoffDto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, content);
            string resultString = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<Result>(resultString);
        }

        public async Task<bool> Delete(int id, int workerId)
        {
            // The worker id travels as a query parameter beside the write-off id in the path. For
            // example, id 12 and workerId 3 give InventoryWriteoff/12?workerId=3.
            var url = $"InventoryWriteoff/{id}?workerId={workerId}";
            var response = await _client.DeleteAsync(url);
            // The body is not read. Any status outside 200–299, including not found, yields false.
            return response.IsSuccessStatusCode;
        }

        public async Task<PaginationObject<InventoryWriteoffDisplayDto>> GetInventories(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            // Only the date part is sent, as yyyy/MM/dd, so the server decides whether "to" is
            // inclusive. The URL is formatted with the invariant culture, so the '/' stays a slash
            // whatever the current culture is.
            var url = FormattableString.Invariant($"InventoryWriteoff/?from={from.Date:yyyy/MM/dd}&to={to.Date:yyyy/MM/dd}&currentPage={currentPage}&pageSize={pageSize}");
            return await _client.GetAsync<PaginationObject<InventoryWriteoffDisplayDto>>(url);
        }

        public async Task<InventoryWriteoffDto> GetInventory(int id)
        {
            var url = $"InventoryWriteoff/{id}";
            return await _client.GetAsync<InventoryWriteoffDto>(url);
        }

        public async Task<IEnumerable<InventoryWriteoffDetailDto>> GetInventoryDetail(int id)
        {
            // Detail lines sit at their own detail path, keyed by the same id that GetInventory
            // uses.
            var url = $"InventoryWriteoff/detail/{id}";
            return await _client.GetAsync<IEnumerable<InventoryWriteoffDetailDto>>(url);
        }

        public async Task<Result> Update(InventoryWriteoffDto inventoryWriteoffDto)
        {
            var url = "InventoryWriteoff/";
            StringContent content = new StringContent(JsonConvert.SerializeObject(inventoryWriteoffDto), Encoding.UTF8, "application/json");
            // The path carries no id, so the write-off to change can only be identified from the
            // DTO's own fields.
            var response = await _client.PutAsync(url, content);
            string resultString = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<Result>(resultString);
        }
    }
}
