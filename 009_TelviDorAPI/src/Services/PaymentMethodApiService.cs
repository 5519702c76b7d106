/*
 * Manages payment methods through the shared TelviDorHttpClient. Create and update send the
 * PaymentMethodDto as JSON to the same "paymentMethod" route, told apart by POST and PUT, and read
 * a Result from the body. Delete reports only the status. Two reads return the full list and the
 * cashbox list as different DTO types.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class PaymentMethodApiService : IPaymentMethodApiService
    {
        private readonly TelviDorHttpClient _client;

        public PaymentMethodApiService(TelviDorHttpClient client)
        {
            _client = client;
        }
        public async Task<Result> CreatePaymentMethod(PaymentMethodDto paymentMethodDto)
        {
            string url = "paymentMethod";
            var data = new StringContent(JsonConvert.SerializeObject(paymentMethodDto), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Any 2xx status gives true, and the response body is not read.
        /// </summary>
        public async Task<bool> DeletePaymentMethod(int id)
        {
            string url = $"paymentMethod/{id}";
            var response = await _client.DeleteAsync(url);
            return response.IsSuccessStatusCode;
        }

        public async Task<IEnumerable<PaymentMethodDto>> GetAll()
        {
            string url = "paymentMethod/all";

            return await _client.GetAsync<IEnumerable<PaymentMethodDto>>(url);
        }

        /// <summary>
        /// Returns GetPaymentMethodDto rather than PaymentMethodDto, so cashbox callers get a
        /// different shape from GetAll.
        /// </summary>
        public async Task<IEnumerable<GetPaymentMethodDto>> GetCashboxPaymetMethods()
        {
            string url = "paymentMethod/cashbox";
            return await _client.GetAsync<IEnumerable<GetPaymentMethodDto>>(url);
        }

        /// <summary>
        /// The route has no id, so the method to change is identified only by the DTO in the body.
        /// </summary>
        public async Task<Result> UpdatePaymentMethod(PaymentMethodDto paymentMethodDto)
        {
            string url = "paymentMethod";
            var data = new StringContent(JsonConvert.SerializeObject(paymentMethodDto), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, data);
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
        }
    }
}
