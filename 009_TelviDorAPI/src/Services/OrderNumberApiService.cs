/*
 * Reads and updates OrderNumberProvider records through the shared TelviDorHttpClient. It can
 * fetch all of them or the one for a given order type, and it sends updates as JSON with PUT,
 * reducing the result to whether the status was 2xx.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelviDor.API.Services
{
    public class OrderNumberApiService : IOrderNumberApiService
    {
        private readonly TelviDorHttpClient _httpClient;

        public OrderNumberApiService(TelviDorHttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<List<OrderNumberProvider>> GetOrderNumbers()
        {
            string url = "OrderNumberProvider/";
            return await _httpClient.GetAsync<List<OrderNumberProvider>>(url);
        }

        public async Task<OrderNumberProvider> GetOrderNumber(OrderType orderType)
        {
            // Interpolation writes the ToString() text of orderType into the path; for an enum
            // that is the member name, not its number.
            string url = $"OrderNumberProvider/{orderType}";
            return await _httpClient.GetAsync<OrderNumberProvider>(url);
        }

        public async Task<bool> UpdateOrderNumber(OrderNumberProvider orderNumberProvider)
        {
            string url = "OrderNumberProvider/";
            var data = new StringContent(JsonConvert.SerializeObject(orderNumberProvider), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(url, data);

            return response.IsSuccessStatusCode;
        }
    }
}
