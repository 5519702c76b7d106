/*
 * Sends Telegram settings to the remote company endpoint as a JSON PUT.
 */
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api.Services
{
    public class SynchronizationCommonApiSevice : ISynchronizationCommonApiSevice
    {
        private readonly SynchronizationHttpClient _client;
        public SynchronizationCommonApiSevice(SynchronizationHttpClient client)
        {
            _client = client;
        }

        public async Task UpdateTelegramSetting(TelegramSettingSync telegramSettingSync)
        {
            string url = $"company/";
            var body = JsonConvert.SerializeObject(telegramSettingSync);
                // The response is not inspected, so a non-success status is not reported to the
                // caller. Only exceptions thrown by PutAsync reach it.
                await _client.PutAsync(url, new StringContent(body, Encoding.UTF8, "application/json"));
        }
    }
}
