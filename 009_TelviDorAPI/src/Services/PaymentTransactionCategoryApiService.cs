/*
 * Talks to the transaction category endpoints and builds every path from the public BaseUrl field
 * at call time, so assigning that field redirects all later calls of this instance. Reads go
 * through the client's typed GetAsync and may yield null, as their nullable return types allow.
 * Writes serialize the model to JSON and return only whether the status code was a success.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class PaymentTransactionCategoryApiService : IPaymentTransactionCategoryApiService
    {
        private readonly TelviDorHttpClient _client;

        /// <summary>
        /// Public and mutable, and read on every call rather than captured at construction. For
        /// example, setting it to "X" makes GetAllCategories request "X/all".
        /// </summary>
        public string BaseUrl = "PaymentTransactionCategory";


        public PaymentTransactionCategoryApiService(TelviDorHttpClient httpClient)
        {
            _client = httpClient;
        }

        public async Task<IEnumerable<PaymentTransactionCategoryDto>?> GetCashboxCategories()
        {
            var url = BaseUrl + "/cashbox";
            // Cashbox categories come from their own "/cashbox" sub-path. Like the other reads, no
            // status check is done here.
            return await _client.GetAsync<IEnumerable<PaymentTransactionCategoryDto>>(url);
        }
        public async Task<bool> Create(PaymentTransactionCategoryDto model)
        {
            var url = BaseUrl + "/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(url, httpContent);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> Delete(int id)
        {
            // Unlike the other paths, both deletes end with a slash: id 5 gives
            // "PaymentTransactionCategory/5/" here and "PaymentTransactionCategory/item/5/" in
            // DeleteItem.
            var url = $"{BaseUrl}/{id}/";
            var response = await _client.DeleteAsync(url);
            return response.IsSuccessStatusCode;
        }
        public async Task<bool> DeleteItem(int id)
        {
            var url = $"{BaseUrl}/item/{id}/";
            var response = await _client.DeleteAsync(url);
            return response.IsSuccessStatusCode;
        }

        public async Task<PaginationObject<PaymentTransactionCategoryDto>?> Get(int currentPage, int pageSize, string searchingString = null)
        {
            // A null searchingString interpolates as empty, sending "searchingString=" with no
            // value; the text is URL-escaped so characters such as & or # stay part of the value.
            var url = $"{BaseUrl}/?currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}";
            return await _client.GetAsync<PaginationObject<PaymentTransactionCategoryDto>>(url);
        }

        public async Task<IEnumerable<PaymentTransactionCategoryItemDto>?> GetAllCategoryItems()
        {
            var url = BaseUrl + "/all-items";
            return await _client.GetAsync<IEnumerable<PaymentTransactionCategoryItemDto>>(url);
        }

        public async Task<bool> Update(PaymentTransactionCategoryDto model)
        {
            // This is the same path as Create; the two differ only in sending PUT instead of POST.
            var url = BaseUrl + "/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, httpContent);
            return response.IsSuccessStatusCode;
        }

        public Task<IEnumerable<PaymentTransactionCategoryDto>?> GetAllCategories()
        {
            return _client.GetAsync<IEnumerable<PaymentTransactionCategoryDto>>(BaseUrl + "/all");
        }
    }
}
