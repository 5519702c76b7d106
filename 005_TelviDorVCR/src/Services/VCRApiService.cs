/*
 * Sends receipt requests as JSON and returns the parsed replies. Each call wraps its parameters in
 * a RequestRoot along with the auth string and a method name. It serializes that to UTF-8 JSON,
 * posts it through the shared VCRHttpClient, reads the body as text and deserializes it into the
 * matching response type. SetBaseUri changes the HttpClient held by that same client, so it alters
 * state shared by every call on this instance.
 */
using System;
using System.Threading.Tasks;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Request;
using TelviDor.VCR.Models.Response;
using Newtonsoft.Json;
using TelviDor.VCR.Interfaces;

namespace TelviDor.VCR.Services
{
    public class VCRApiService : IVCRApiService
    {
        private readonly VCRHttpClient _client;

        public VCRApiService(VCRHttpClient httpClient)
        {
            _client = httpClient;
        }

        /// <summary>
        /// Unlike the other calls, which pass the caller's model straight through as Params, this
        /// one builds its own GetReceiptInfoParam from id and receiptNo.
        /// </summary>
        public async Task<GetRecieptInfoResponse> GetReceiptInfo(string id, string receiptNo, string auth)
        {

            var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(new RequestRoot<GetReceiptInfoParam>
            {
                Params = new GetReceiptInfoParam()
                {
                    Id = id,
                    ReceiptNo = receiptNo,
                },
                Auth = auth,
                Method = "Receipt.GetInfo"
            }), System.Text.Encoding.UTF8, "application/json");

            // The inner await sends the post and the outer await reads the body. The status code
            // is not checked here, so whatever body comes back is handed to the deserializer.
            var result = await (await _client.PostAsync(content)).Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<GetRecieptInfoResponse>(result);
        }

        public async Task<SaleRecipeResponse> MakeReceiptRefundRequest(ReceiptRefund receiptRefund, string auth)
        {
            var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(new RequestRoot<ReceiptRefund>
            {
                Params = receiptRefund,
                Auth = auth,
                Method = "Receipt.Refund"
            }), System.Text.Encoding.UTF8, "application/json");

            var result = await (await _client.PostAsync(content)).Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaleRecipeResponse>(result);
        }

        public async Task<SaleRecipeResponse> MakeReceiptSaleRequest(ReceiptSale receiptSale, string auth)
        {
            var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(new RequestRoot<ReceiptSale>
            {
                Params = receiptSale,
                Auth = auth,
                Method = "Receipt.Sale"
            }), System.Text.Encoding.UTF8, "application/json");

            var result = await (await _client.PostAsync(content)).Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaleRecipeResponse>(result);
        }

        public async Task<RecipeDuplicateResponseModel> PrintChequeDuplicateRequest(RecipeDuplicateRequest request, string auth)
        {
            // The method name is sent exactly as Receipt.duplicate, with a lower-case d unlike the
            // other method names.
            var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(new RequestRoot<RecipeDuplicateRequest>
            {
                Params = request,
                Auth = auth,
                Method = "Receipt.duplicate"
            }), System.Text.Encoding.UTF8, "application/json");

            var result = await (await _client.PostAsync(content)).Content.ReadAsStringAsync();
             return JsonConvert.DeserializeObject<RecipeDuplicateResponseModel>(result);
        }

        public void SetBaseUri(string baseUri)
        {
            // new Uri throws on a null, relative or malformed string, so the previous base address
            // stays in place when that happens.
            _client.HttpClient.BaseAddress = new Uri(baseUri);
        }
    }
}
