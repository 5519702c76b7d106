/*
 * Wraps the kiosk endpoints in typed calls over one shared TelviDorHttpClient. The reads all go
 * through GetAsync, which throws on a non-success status before reading the body. CreateOrder
 * posts JSON and returns whatever Result the server wrote, without checking the status.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;

namespace TelviDor.API.Services
{
    public class KioskApiService : IKioskApiService
    {
        private readonly TelviDorHttpClient _httpClient;

        public KioskApiService(TelviDorHttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public Task<KioskSettingDto> GetSetting()
        {
            return GetAsync<KioskSettingDto>("kiosk/setting");
        }

        public Task<KioskMenu> GetMenu()
        {
            return GetAsync<KioskMenu>("kiosk/menu");
        }

        public Task<PrinterSettingGetDto> GetPrinterSetting()
        {
            return GetAsync<PrinterSettingGetDto>("kiosk/printer-setting");
        }

        public async Task<Result<KioskOrderCreatedResponse>> CreateOrder(KioskOrderDto kioskOrderDto)
        {
            var httpContent = new StringContent(JsonConvert.SerializeObject(kioskOrderDto), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync("kiosk/order", httpContent);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<Result<KioskOrderCreatedResponse>>(content);
        }

        public Task<KioskOrderStatusResponse> GetOrderStatus(string idempotencyId)
        {
            // The id is escaped as a single path segment, so "a/b" is sent as "a%2Fb". A null id
            // makes Uri.EscapeDataString throw before any request goes out.
            return GetAsync<KioskOrderStatusResponse>($"kiosk/order/{Uri.EscapeDataString(idempotencyId)}");
        }

        private async Task<T> GetAsync<T>(string uri)
        {
            var response = await _httpClient.GetAsync(uri);
            // On an error status this throws HttpRequestException, so T is only ever deserialized
            // from a successful reply.
            response.EnsureSuccessStatusCode();
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(content);
        }
    }
}
