/*
 * Queries a tax classifier service with a plain HttpClient whose base address must already be set,
 * since both calls use relative paths. ValidateMarkProduct posts a DTO as JSON, logs the raw reply
 * and maps a non-success status to a failed TasnifResponse. CheckProduct fetches product
 * information for a classification code and a terminal.
 */
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace TelviDor.VCR.Services
{
    public class TasnifSoliqService : ITasnifSoliqApiService
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<TasnifSoliqService> _logger;

        public TasnifSoliqService(HttpClient httpClient, ILogger<TasnifSoliqService> logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        public async Task<TasnifResponse> ValidateMarkProduct(ValidateMarkProductDto dto)
        {
            var response = await _httpClient.PostAsJsonAsync("marking/validation-onkm", dto);

            var rawJson = await response.Content.ReadAsStringAsync();

            // The body is logged at Information level before the status check, so failed replies
            // are logged too.
            _logger.LogInformation(rawJson);

            if (response.IsSuccessStatusCode == false)
            {
                // Message holds the name of the status enum, for example "BadRequest" for a 400.
                return new TasnifResponse { Success = false, Message = response.StatusCode.ToString() };
            }

            return JsonConvert.DeserializeObject<TasnifResponse>(rawJson);
        }

        public async Task<TasnifResponse<IEnumerable<TasnifProductDto>>> CheckProduct(string terminalId, string icps)
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status rather than
            // returning a failed TasnifResponse; only the first page of up to 25 results is
            // requested.
            return await _httpClient.GetFromJsonAsync<TasnifResponse<IEnumerable<TasnifProductDto>>>($"integration-mxik/get/information?page=0&size=25&mxikCode={icps}&type=1&terminalId={terminalId}&lang=uz");
        }

    }
}
