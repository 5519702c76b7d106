/*
 * Calls a receipt service through a JSON-RPC style envelope. Each request posts a RequestRoot to
 * the client's base address carrying the method name, the caller's auth value and a typed Params
 * object. Replies are deserialized directly into the matching response model, with no check of the
 * HTTP status. CheckStatus differs from the others: it sends an anonymous envelope with Version
 * "2.0" and judges the result purely by the status code. SetBaseUri replaces the base address each
 * time and must come before any request.
 */
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Request;
using TelviDor.VCR.Models.Response;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelviDor.VCR.Services
{
    public class RegosApiService : IRegosApiService
    {
        private readonly VCRHttpClient _client;

        public RegosApiService(VCRHttpClient httpClient)
        {
            _client = httpClient;
        }

        public async Task<bool> CheckStatus(string auth)
        {
            var stringContent = new StringContent(JsonConvert.SerializeObject(new { Auth = auth, Method = "Sys.GetInfo", Version = "2.0" }), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);
            // The body is never read, so any 2xx status counts as success whatever the service
            // reports inside it.
            return response.IsSuccessStatusCode;
        }

        public async Task<GetRecieptInfoResponse> GetReceiptInfo(string id, string receiptNo, string auth)
        {
            // The id and the receipt number are both sent together in Params.
            var stringContent = new StringContent(JsonConvert.SerializeObject(new RequestRoot<GetReceiptInfoParam>()
            {
                Params = new GetReceiptInfoParam() { Id = id, ReceiptNo = receiptNo },
                Auth = auth,
                Method = "Receipt.GetInfo"
            }), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);

            return JsonConvert.DeserializeObject<GetRecieptInfoResponse>(await response.Content.ReadAsStringAsync());
        }

        public async Task<SaleRecipeResponse> MakeReceiptRefundRequest(ReceiptRefund receiptRefund, string auth)
        {
            // The refund model goes into Params unchanged; only the envelope is built here.
            var stringContent = new StringContent(JsonConvert.SerializeObject(new RequestRoot<ReceiptRefund>()
            {
                Params = receiptRefund,
                Auth = auth,
                Method = "Receipt.Refund"
            }), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);

            return JsonConvert.DeserializeObject<SaleRecipeResponse>(await response.Content.ReadAsStringAsync());
        }

        public async Task<SaleRecipeResponse> MakeReceiptSaleRequest(ReceiptSale receiptSale, string auth)
        {
            var stringContent = new StringContent(JsonConvert.SerializeObject(new RequestRoot<ReceiptSale>()
            {
                Params = receiptSale,
                Auth = auth,
                Method = "Receipt.Sale"
            }), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);

            return JsonConvert.DeserializeObject<SaleRecipeResponse>(await response.Content.ReadAsStringAsync());
        }

        public async Task<RecipeDuplicateResponseModel> PrintChequeDuplicateRequest(RecipeDuplicateRequest request, string auth)
        {
            // The duplicate request follows the same envelope pattern, with its method name sent
            // exactly as written.
            var stringContent = new StringContent(JsonConvert.SerializeObject(new RequestRoot<RecipeDuplicateRequest>()
            {
                Params = request,
                Auth = auth,
                Method = "Receipt.duplicate",
            }), System.Text.Encoding.UTF8, "application/json");

            var response = await _client.PostAsync(stringContent);

            return JsonConvert.DeserializeObject<RecipeDuplicateResponseModel>(await response.Content.ReadAsStringAsync());
        }

        public void SetBaseUri(string baseUri)
        {
            _client.HttpClient.BaseAddress = new Uri(baseUri);
        }
    }
}
