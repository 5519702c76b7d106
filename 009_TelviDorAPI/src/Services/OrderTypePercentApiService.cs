/*
 * Lists and updates OrderTypePercent entries on the single "ordertypepercent" route, which GET and
 * PUT share. The update reports only whether the status code was 2xx.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class OrderTypePercentApiService : IOrderTypePercentApiService
    {
        private readonly TelviDorHttpClient _client;

        public OrderTypePercentApiService(TelviDorHttpClient client)
        {
            _client = client;
        }

        public async Task<IEnumerable<OrderTypePercent>> GetList()
        {
            string url = "ordertypepercent";
            return await _client.GetAsync<IEnumerable<OrderTypePercent>>(url);
        }

        /// <summary>
        /// The route carries no id, so the entry to change is identified only by the serialized
        /// body.
        /// </summary>
        public async Task<bool> Update(OrderTypePercent orderTypePercent)
        {
            string url = "ordertypepercent";
            var data = new StringContent(JsonConvert.SerializeObject(orderTypePercent), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, data);

            return response.IsSuccessStatusCode;
        }
    }
}
