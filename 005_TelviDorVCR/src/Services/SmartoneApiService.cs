/*
 * Sends signed form posts to a cash-register service. Each public call hands its request object to
 * SendRequest, which serializes it to JSON, Base64-encodes it, signs it with the merchant id, and
 * posts data and sign as form fields to a fixed path. The reply is deserialized into the call's
 * response type, and a 401 is turned into an exception. The base address and merchant id are state
 * that every request depends on; a request sent before SetMerchantId is signed without any
 * merchant id.
 */
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models.Smartone;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.VCR.Services
{
    public class SmartoneApiService : ISmartoneApiService
    {
        private readonly VCRHttpClient _client;
        /// <summary>
        /// Appended to the Base64 data before hashing in CreateSignedPayload; it stays null until
        /// SetMerchantId runs.
        /// </summary>
        private string _merchantId;

        public SmartoneApiService(VCRHttpClient httpClient)
        {
            _client = httpClient;
        }

        public void SetBaseUri(string baseUri)
        {
            // Null or empty input leaves the current base address as it is.
            if (!string.IsNullOrEmpty(baseUri))
            {
                var normalizedUri = baseUri.TrimEnd('/');
                if (!normalizedUri.Contains(":") && !normalizedUri.StartsWith("http"))
                {
                    normalizedUri = $"http://{normalizedUri}:8008";
                }
                else if (!normalizedUri.Contains(":"))
                {
                    // Reached for a value that starts with "http" but contains no ':'; it only
                    // gets ":8008" appended.
                    normalizedUri = $"{normalizedUri}:8008";
                }

                _client.HttpClient.BaseAddress = new Uri(normalizedUri);
            }
        }

        public void SetMerchantId(string merchantId)
        {
            // A null id is stored as string.Empty.
            _merchantId = merchantId ?? string.Empty;
        }

        public async Task<SmartoneSaleResponse> Sale(SmartoneSaleRequest request)
        {
            return await SendRequest<SmartoneSaleResponse>(request, "/sale");
        }

        public async Task<SmartoneRefundResponse> Refund(SmartoneRefundRequest request)
        {
            return await SendRequest<SmartoneRefundResponse>(request, "/refund");
        }

        public async Task<OpenShiftResponse> OpenShift(SmartoneOpenShiftRequest request)
        {
            return await SendRequest<OpenShiftResponse>(request, "/open_shift");
        }

        public async Task<CloseShiftResponse> CloseShift(SmartoneCloseShiftRequest request)
        {
            return await SendRequest<CloseShiftResponse>(request, "/close_shift");
        }

        public async Task<CheckShiftResponse> CheckShift(SmartoneCheckShiftRequest request)
        {
            return await SendRequest<CheckShiftResponse>(request, "/check_shift");
        }
        public async Task<WithdrawResponse> MakeWithdraw(WithdrawRequest withdrawRequest)
        {
            return await SendRequest<WithdrawResponse>(withdrawRequest, "/withdraw");
        }
        private async Task<T?> SendRequest<T>(object request, string endpoint)
        {
            var json = JsonConvert.SerializeObject(request);
            // Serializing before signing means the signature covers exactly the JSON bytes that
            // are sent.
            var (dataBase64, sign) = CreateSignedPayload(json);

            // Base64 can contain '=', '+' and '/', all of which are percent-encoded here.
            var dataEnc = Uri.EscapeDataString(dataBase64);
            var signEnc = Uri.EscapeDataString(sign);

            var body = $"data={dataEnc}&sign={signEnc}";
            Console.WriteLine("Body: " + body);

            var stringContent = new StringContent(
                body, Encoding.UTF8, "application/x-www-form-urlencoded");

            // The endpoints start with '/', so they resolve against the host root and any path in
            // the base address is dropped.
            var response = await _client.PostAsync(endpoint, stringContent);

            // Only a 401 throws; every other status, errors included, goes on to have its body
            // deserialized.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new HttpRequestException("Не авторизирован в смарт кассе");
            }

            return JsonConvert.DeserializeObject<T?>(await response.Content.ReadAsStringAsync());
        }

        private (string dataBase64, string signBase64) CreateSignedPayload(string json)
        {
            var dataB64 = Convert.ToBase64String(
                Encoding.UTF8.GetBytes(json)
            );

            // The merchant id is appended to the Base64 text, not to the raw JSON, before hashing.
            var rawSignBase = dataB64 + _merchantId;

            // SHA-1 yields 20 bytes, so the lowercase hex string is 40 characters long.
            var signHex = SHA1HexHash(rawSignBase);

            // Those 40 ASCII characters are Base64-encoded again, giving a 56-character value that
            // ends in "==".
            var signB64 = Convert.ToBase64String(
                Encoding.UTF8.GetBytes(signHex)
            );

            return (dataB64, signB64);
        }

        private string SHA1HexHash(string input)
        {

            using var sha1 = SHA1.Create();
            // Convert.ToHexString returns uppercase, so ToLower makes the result lowercase hex.
            return Convert.ToHexString(sha1.ComputeHash(Encoding.UTF8.GetBytes(input))).ToLower();
        }
    }
}
