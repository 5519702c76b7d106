/*
 * Sends requests to a receipt service that takes every call as a JSON POST to the client's base
 * address, with the operation chosen by fields in the body rather than by the path. Each method
 * serializes its request with Newtonsoft.Json, posts it through the shared VCRHttpClient, and
 * reads the reply body as a string before mapping it to a result type. Status, Z-report open and
 * close, and receipt calls deserialize straight into typed models. The count and info calls parse
 * a JObject and branch on whether its "message" is an object. SetBaseUri has to run before the
 * first request, because every post targets the empty relative path.
 */
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.EPOS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelviDor.VCR.Services
{
    public class EposApiService : IEPosApiService
    {
        /// <summary>
        /// Shared wrapper whose HttpClient base address is the only thing that tells these requests
        /// where to go.
        /// </summary>
        private readonly VCRHttpClient _client;

        public EposApiService(VCRHttpClient httpClient)
        {
            _client = httpClient;
        }
        public async Task<bool> CheckStatus(EPosBaseRequest ePosBaseRequest)
        {
            var stringContent = new StringContent(JsonConvert.SerializeObject(ePosBaseRequest), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);

            var epos = JsonConvert.DeserializeObject<EPosBaseResponse>(await response.Content.ReadAsStringAsync());

            // Only the reply's Error flag decides the result; the HTTP status code is not
            // inspected.
            return epos.Error == false;
        }
        public async Task<ZReportResponse> OpenZReport(EPosBaseRequest ePosBaseRequest)
        {
            var stringContent = new StringContent(JsonConvert.SerializeObject(ePosBaseRequest), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);

            var epos = JsonConvert.DeserializeObject<EPosBaseResponse>(await response.Content.ReadAsStringAsync());

            // Success is the inverse of Error and the message is passed through unchanged; the
            // third argument is always 0 here.
            return new ZReportResponse(!epos.Error, epos.Message, 0);
        }
        public async Task<EPosRecipeInfo> GetReceiptInfo(string id)
        {
            // The body is an anonymous object holding the shared DefaultToken, the action name
            // that selects the operation on the service side, and the receipt number taken from
            // id.
            var stringContent = new StringContent(JsonConvert.SerializeObject(
                    new
                    {
                        token = EPosBaseRequest.DefaultToken,
                        action = "getReceiptInfoByNumber",
                        receiptnumber = id
                    }),
                    System.Text.Encoding.UTF8,
                    "application/json"
                );
            var response = await _client.PostAsync(stringContent);

            // The raw reply is deserialized straight into EPosRecipeInfo with no status or error
            // check.
            return JsonConvert.DeserializeObject<EPosRecipeInfo>(await response.Content.ReadAsStringAsync());
        }

        public async Task<EPosSaleResponse> MakeReceiptRefundRequest(EPosRefund receiptRefund)
        {
            var stringContent = new StringContent(JsonConvert.SerializeObject(receiptRefund), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);

            return JsonConvert.DeserializeObject<EPosSaleResponse>(await response.Content.ReadAsStringAsync());
        }

        public async Task<EPosSaleResponse> MakeSaleRequest(EposSale eposSale)
        {
            var stringContent = new StringContent(JsonConvert.SerializeObject(eposSale), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);

            return JsonConvert.DeserializeObject<EPosSaleResponse>(await response.Content.ReadAsStringAsync());
        }

        public void SetBaseUri(string baseUri)
        {
            // Unlike the Evnovik service this overwrites the address on every call, and that
            // throws once the shared HttpClient has already sent a request.
            _client.HttpClient.BaseAddress = new Uri(baseUri);
        }
        public async Task<ZReportResponse> CloseZReport(EPosBaseRequest ePosBaseRequest)
        {
            var stringContent = new StringContent(JsonConvert.SerializeObject(ePosBaseRequest), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);

            var ePosResponse = JsonConvert.DeserializeObject<EPosBaseResponse>(await response.Content.ReadAsStringAsync());

            // A reply that deserializes to null, such as an empty body, or one that reports Error,
            // yields a failed result; in the null case the message is null too.
            if (ePosResponse == null || ePosResponse.Error)
            {
                return new ZReportResponse(false, ePosResponse?.Message, 0);
            }

            // Reached only when Error is false, so the success flag is always true here.
            return new ZReportResponse(!ePosResponse.Error, ePosResponse.Message, 0);
        }

        public async Task<EposGetZReportCount> GetZReportCount(EPosBaseRequest ePosBaseRequest)
        {
            var stringContent = new StringContent(JsonConvert.SerializeObject(ePosBaseRequest), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(stringContent);

            var epos = JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync());

            // Success needs both a 2xx status and a "message" that is a JSON object; for
            // {"message":{"Count":3}} the count 3 is read from that object.
            if (response.IsSuccessStatusCode && epos.ContainsKey("message") && epos["message"].Type == JTokenType.Object)
            {
                int count = epos["message"].Value<int>("Count");
                return new EposGetZReportCount() { Count = count, Success = true };
            }
            else
            {
                // On failure a present "message" is read as text, so {"message":"text"} gives
                // ErrorMessage "text"; without the key ErrorMessage stays string.Empty.
                string errorMessage = string.Empty;
                if (epos.ContainsKey("message"))
                {
                    errorMessage = epos["message"].Value<string>();
                }
                return new EposGetZReportCount() { Success = false, ErrorMessage = errorMessage };
            }
        }

        public async Task<EPosZReportInfoResponse> GetZReportInfo(GetZReportInfoRequest getZReportInfoRequest)
        {

            var stringContent = new StringContent(JsonConvert.SerializeObject(getZReportInfoRequest), System.Text.Encoding.UTF8, "application/json");

            var response = await _client.PostAsync(stringContent);

            var epos = JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync());

            // Same rule as GetZReportCount, but the whole "message" object is mapped onto
            // EPosZReportInfo through ToObject, so its property names must match that type.
            if (response.IsSuccessStatusCode && epos.ContainsKey("message") && epos["message"].Type == JTokenType.Object)
            {
                var ePosZReportInfo = epos["message"].ToObject<EPosZReportInfo>();

                return new EPosZReportInfoResponse()
                {
                    IsSuccess = true,
                    EPosZReportInfo = ePosZReportInfo
                };
            }
            else
            {
                // The failure path reads "message" as text in the same way as the count call.
                string errorMessage = string.Empty;
                if (epos.ContainsKey("message"))
                {
                    errorMessage = epos["message"].Value<string>();
                }

                return new EPosZReportInfoResponse()
                {
                    IsSuccess = false,
                    ErrorMessage = errorMessage
                };
            }
        }
    }
}
