/*
 * Registers or updates a RegosDevice through TelviDorHttpClient, and looks one up by token and IP
 * address.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class RegosDeviceApiService : IRegosDeviceApiService
    {
        private readonly TelviDorHttpClient _client;
        public RegosDeviceApiService(TelviDorHttpClient client) => _client = client;
   
        public async Task<bool> CreateOrUpdateRegosDevice(RegosDevice regosDevice)
        {
            var uri = "regosdevice/create-or-update";

            StringContent content = new StringContent(JsonConvert.SerializeObject(regosDevice), Encoding.UTF8, "application/json");
            // One POST serves both create and update. Only the success flag of the status is
            // returned, and the body is ignored.
            var response = await _client.PostAsync(uri, content);
            return response.IsSuccessStatusCode;        
        }

        public async Task<RegosDevice> GetRegosDevice(string token, string ipAddress)
        {
            // Both values travel in the query string, so the lookup is a plain GET with no body.
            var uri = "regosdevice/?token=" + token + "&ipAddress=" + ipAddress;
            return await _client.GetAsync<RegosDevice>(uri);            
        }       
    }
}
