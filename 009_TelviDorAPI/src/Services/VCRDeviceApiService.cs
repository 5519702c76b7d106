/*
 * Talks to the server's vcrdevice endpoints to check a device's status, create or update a device,
 * and look one up by token and IP address, all through the injected TelviDorHttpClient.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.API.Interfaces;
using Newtonsoft.Json;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Services
{
    public class VCRDeviceApiService : IVCRDeviceApiService
    {
        private readonly TelviDorHttpClient _client;

        public VCRDeviceApiService(TelviDorHttpClient client)
        {
            _client = client;
        }

        public async Task<Result> CheckStatus(int id)
        {
            string url = $"vcrdevice/{id}/status";
            return await _client.GetAsync<Result>(url);
        }

        public async Task<bool> CreateOrUpdateVCRDevice(VCRDevice regosDevice)
        {
            string url = $"vcrdevice/create-or-update";

            // The whole device is posted as JSON, and success is judged only by a 2xx status.
            StringContent content = new StringContent(JsonConvert.SerializeObject(regosDevice), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PostAsync(url, content);

            return response.IsSuccessStatusCode;
        }

        public async Task<VCRDevice> GetVCRDevice(string token, string ipAddress)
        {
            // token and ipAddress are concatenated as given with no URL escaping, unlike the
            // search string in RecipeApiService.Get.
            string url = "vcrdevice/" + "?token=" + token + "&ipAddress=" + ipAddress;
            return await _client.GetAsync<VCRDevice>(url);
        }

    }
}
