/*
 * Calls the debt routes to list paid debts, create, update and delete a paid debt, and list unpaid
 * debts by phone number, all through the shared TelviDorHttpClient. Reads come from its typed
 * GetAsync. Writes send the PayedDebtDto as JSON, with the debt id for the route taken from the
 * DTO, and each write reports its outcome in its own way.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class OrderDebtApiService : IOrderDebtApiService
    {
        private readonly TelviDorHttpClient _client;

        public OrderDebtApiService(TelviDorHttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// A null customerPhone is sent as an empty value. workerId and the paging values always go
        /// into the query as numbers.
        /// </summary>
        public async Task<PaginationObject<PayedDebtOpeartion>> GetPayedDebtsList(DateTime from, DateTime to, int workerId, string customerPhone,
            int currentPage, int pageSize)
        {
            // Unlike the write-off list, both bounds keep hours and minutes. The phone number is
            // URL-encoded, so a "+" or space in it reaches the server unchanged.
            string url = $"debt/payed-debt-list/?from={from:yyyy'/'MM'/'dd HH':'mm}&to={to:yyyy'/'MM'/'dd HH':'mm}" +
                $"&currentPage={currentPage}&pageSize={pageSize}&customerPhone={Uri.EscapeDataString(customerPhone ?? string.Empty)}&workerId={workerId}";

            return await _client.GetAsync<PaginationObject<PayedDebtOpeartion>>(url);
        }

        public async Task<Result> CreatePayedDebt(PayedDebtDto model)
        {
            string url = $"debt/{model.OrderDebtId}/create-payed-debt";
            var data = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, data);

            // If the body deserializes to null, Result.Fail is returned in its place.
            return JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync()) ?? Result.Fail;
        }

        public async Task<bool> UpdatePayedDebt(PayedDebtDto model)
        {
            string url = $"debt/{model.OrderDebtId}/update-payed-debt";
            var data = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, data);

            // Only status 200 counts as success, so another 2xx such as 204 gives false.
            // DeletePayedDebt, by contrast, accepts any 2xx.
            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Declared virtual, so a subclass can replace the delete call.
        /// </summary>
        public virtual async Task<bool> DeletePayedDebt(int id)
        {
            string url = $"debt/payed-debt/{id}/";
            var response = await _client.DeleteAsync(url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// A null phone number becomes an empty value, so the request ends in "phoneNumber=".
        /// </summary>
        public async Task<IEnumerable<OrderDebtDto>> GetUnpayedOrderDebts(string customerPhonenumber)
        {
            // The phone number is URL-encoded in the query.
            string url = $"debt/unpayed-debt/?phoneNumber={Uri.EscapeDataString(customerPhonenumber ?? string.Empty)}";
            return await _client.GetAsync<IEnumerable<OrderDebtDto>>(url);
        }
    }
}
