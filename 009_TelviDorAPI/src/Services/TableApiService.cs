/*
 * Calls the server's table endpoints, adding create, delete, open-all, active-order lookup,
 * active-flag update and table swap on top of the generic item service. Create and open-all report
 * only whether the HTTP status was a success; the other calls return the deserialized Result or
 * DTO.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.API.Models;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Services
{
    public class TableApiService : GenericItemApiService<TableModel>, ITableApiService
    {
        public TableApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
            // The methods below do not read BaseUrl; they write their "table/..." paths out
            // literally.
            BaseUrl = "table";
        }

        public async Task<bool> CreateTable(CreateTableDto createTableDto)
        {
            // _client comes from GenericItemApiService. The reply body is discarded and only
            // IsSuccessStatusCode is returned, so the caller gets no error message.
            var url = "table/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(createTableDto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, httpContent);
            return response.IsSuccessStatusCode;
        }

        public async Task<Result> DeleteTable(int tableId)
        {
            // For tableId 4 the DELETE goes to "table/4/", with a trailing slash, and its body is
            // read as a Result.
            var url = $"table/{tableId}/";
            var response = await _client.DeleteAsync(url);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        public async Task<bool> OpenAllTables()
        {
            var url = "table/open-all-tables";
            var httpContent = new StringContent("", Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, httpContent);
            return response.IsSuccessStatusCode;
        }

        public async Task<TableModelDTO> GetTableWithActiveOrder(int tableId)
        {
            var url = $"table/{tableId}/active-order";
            var result = await _client.GetAsync<TableModelDTO>(url);
            return result;
        }
        public async Task<Result> UpdateTableActiveStatus(int tableId, bool isActive)
        {
            var url = $"table/{tableId}/active";
            // The anonymous object serializes to {"IsActive":true} or {"IsActive":false}, keeping
            // the property name as written.
            var httpContent = new StringContent(JsonConvert.SerializeObject(new { IsActive = isActive }), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, httpContent);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        public async Task<Result> SwapTable(SwapTableRequest swap)
        {
            var url = $"table/swap-table";
            // The whole SwapTableRequest goes in the PUT body.
            var httpContent = new StringContent(JsonConvert.SerializeObject(swap), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, httpContent);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }
    }
}
