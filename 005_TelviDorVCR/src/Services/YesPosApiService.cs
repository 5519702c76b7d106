/*
 * Talks to a YesPos device over HTTP: each call serializes a request envelope with Newtonsoft,
 * posts it through the shared VCRHttpClient and maps the reply into a YesPosSaleResponseBase or a
 * simpler result. SetBaseUri assigns the client's base address only when none is set yet. Sale and
 * refund share one path that reads Code before typing Data. The Z-report calls branch on the HTTP
 * status, and on failure they fall back to the reason phrase and status code when the body yields
 * no error object.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.YesPos;
using TelviDor.VCR.Params;
using Newtonsoft.Json;

namespace TelviDor.VCR.Services
{
    public class YesPosApiService: IYesPosApiService
    {
        /// <summary>
        /// One client is shared by every call, and its HttpClient base address is set only through
        /// SetBaseUri.
        /// </summary>
        private readonly VCRHttpClient _client;

        public YesPosApiService(VCRHttpClient client)
        {
            _client = client;
        }


        /// <summary>
        /// Reports only whether the HTTP status is in the 2xx range; the body is never read.
        /// </summary>
        public async Task<bool> CheckStatus(YesPosRequestBase yesPosRequestBase)
        {
            var content = new StringContent(JsonConvert.SerializeObject(yesPosRequestBase), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(content);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The body is deserialized whatever the HTTP status, so the caller gets whatever it parses
        /// to, or null for an empty body.
        /// </summary>
        public async Task<YesPosZReportRespose> OpenZReport(YesPosRequestBase yesPosRequestBase)
        {
            var content = new StringContent(JsonConvert.SerializeObject(yesPosRequestBase), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(content);
            return JsonConvert.DeserializeObject<YesPosZReportRespose>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Refund and sale both go through MakeSaleOrRefundRequest and differ only in the params
        /// type.
        /// </summary>
        public async Task<YesPosSaleResponseBase<YesPosSaleResponse>> MakeReceiptRefundRequest(YesPosRefundRequest yesPosRefundRequest)
        {
            return await MakeSaleOrRefundRequest(yesPosRefundRequest);
        }

        public async Task<YesPosSaleResponseBase<YesPosSaleResponse>> MakeReceiptSaleRequest(YesPosSaleRequest yesPosSaleRequest)
        {
            return await MakeSaleOrRefundRequest(yesPosSaleRequest);

        }

        /// <summary>
        /// Reads the body into a raw envelope first so Code can be checked before Data is typed;
        /// the HTTP status itself is not consulted.
        /// </summary>
        private async Task<YesPosSaleResponseBase<YesPosSaleResponse>> MakeSaleOrRefundRequest<T>(T payload)
        {
            var content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(content);
            var responseString = await response.Content.ReadAsStringAsync();
            var responseTemplate = JsonConvert.DeserializeObject<YesPosSaleResponseRaw>(responseString);
            // A body that deserializes to null becomes an exception rather than a result.
            if (responseTemplate is null)
            {
                throw new InvalidOperationException("YesPos returned empty response");
            }

            // Any nonzero Code returns the device's message with Data null, so Data is never
            // converted on an error reply.
            if (responseTemplate.Code != 0)
            {
                return new YesPosSaleResponseBase<YesPosSaleResponse>
                {
                    Code = responseTemplate.Code,
                    Message = responseTemplate.Message,
                    Data = null
                };
            }
            
            

            // Code is 0 here, yet IsSuccess still depends on Message being "OK"; a missing Data
            // leaves Data null.
            return new YesPosSaleResponseBase<YesPosSaleResponse>
            {
                Code = responseTemplate.Code,
                Message = responseTemplate.Message,
                Data = responseTemplate.Data?.ToObject<YesPosSaleResponse>()
            };
        }
        
        /// <summary>
        /// Only the first call takes effect. HttpClient throws if its base address changes after a
        /// request has been sent, and the null check never reassigns it.
        /// </summary>
        public void SetBaseUri(string baseUri)
        {
            if (_client.HttpClient.BaseAddress == null)
            {
                _client.HttpClient.BaseAddress = new Uri(baseUri);
            }
        }

        /// <summary>
        /// On a 2xx status the body is read straight into the envelope, so success depends on its
        /// Message being "OK".
        /// </summary>
        public async Task<YesPosSaleResponseBase<CloseZReportResponse>> CloseZReport(YesPosRequestBase yesPosRequestBase)
        {
            var content = new StringContent(JsonConvert.SerializeObject(yesPosRequestBase), Encoding.UTF8, "application/json");
            var result = await _client.PostAsync(content);
            var json = await result.Content.ReadAsStringAsync();

            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<YesPosSaleResponseBase<CloseZReportResponse>>(json);
            }

            // Error bodies are read as an envelope with a string Data. If that yields null, for
            // example for an empty body, the HTTP reason phrase and numeric status fill Message
            // and Code, such as 500 and its phrase.
            var errResponse = JsonConvert.DeserializeObject<YesPosSaleResponseBase<string>>(json);

            return new YesPosSaleResponseBase<CloseZReportResponse>
            {
                Message = errResponse?.Message ?? result.ReasonPhrase,
                Code = errResponse?.Code ?? (int)result.StatusCode,
                Data = null
            };
        }

        /// <summary>
        /// Uses the same status branching as CloseZReport, with YesPosZReportInfo as the payload
        /// whose IsOpen and IsClosed come from its open and close times.
        /// </summary>
        public async Task<YesPosSaleResponseBase<YesPosZReportInfo>> GetZReportInfo(YesPosGetZReportInfo yesPosRequestBase)
        {
            var content = new StringContent(JsonConvert.SerializeObject(yesPosRequestBase), Encoding.UTF8, "application/json");
            var result = await _client.PostAsync(content);
            var json = await result.Content.ReadAsStringAsync();

            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<YesPosSaleResponseBase<YesPosZReportInfo>>(json);
            }

            var errResponse = JsonConvert.DeserializeObject<YesPosSaleResponseBase<string>>(json);

            return new YesPosSaleResponseBase<YesPosZReportInfo>
            {
                Message = errResponse?.Message ?? result.ReasonPhrase,
                Code = errResponse?.Code ?? (int)result.StatusCode,
                Data = null
            };
        }

        public async Task<YesPosSaleResponseBase<ZReportCount>> GetZReportCount(YesPosGetZReportInfo yesPosRequestBase)
        {
            var content = new StringContent(JsonConvert.SerializeObject(yesPosRequestBase), Encoding.UTF8, "application/json");
            var result = await _client.PostAsync(content);
            var json = await result.Content.ReadAsStringAsync();

            if (result.IsSuccessStatusCode)
            {
                // A success body nests the count under Result, so it is unwrapped into a fresh
                // envelope.
                var response = JsonConvert.DeserializeObject<ZReportCountCount>(json);

                // Message is set to "OK" so that IsSuccess reports true, and Code keeps its
                // default of 0.
                return new YesPosSaleResponseBase<ZReportCount>
                {
                    Data = response.Result,
                    Message = "OK"
                };
            }

            // The failure path mirrors the other Z-report calls and falls back to the reason
            // phrase and HTTP status.
            var errResponse = JsonConvert.DeserializeObject<YesPosSaleResponseBase<string>>(json);

            return new YesPosSaleResponseBase<ZReportCount>
            {
                Message = errResponse?.Message ?? result.ReasonPhrase,
                Code = errResponse?.Code ?? (int)result.StatusCode,
                Data = null
            };
        }
    }
}
