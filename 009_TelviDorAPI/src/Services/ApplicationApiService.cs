/*
 * Reads and writes application settings through TelviDorHttpClient, with one relative path per
 * section under applicationsetting: regos, app, telegram, vat, printer-kitchen and
 * synchronization. Each write serializes the setting object into a UTF-8 JSON body. Outcomes come
 * back in two styles: some methods deserialize a Result or the saved object from the response
 * body, and the others return only whether the status code was a success. No method keeps state
 * between calls.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;     
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class ApplicationApiService : IApplicationApiService
    {
        private readonly TelviDorHttpClient _client;
        public ApplicationApiService(TelviDorHttpClient client) => _client = client;

        public async Task<RegosSetting> GetRegosSetting()
        {
            // The regos section uses this one path for read, update and create; only the HTTP verb
            // (GET, PUT or POST) tells the server which is meant.
            var uri = "applicationsetting/regos";

            return await _client.GetAsync<RegosSetting>(uri);
        }

        public async Task<Result> UpdateRegosSetting(RegosSetting setting)
        {
            var uri = "applicationsetting/regos";

            StringContent content = new StringContent(JsonConvert.SerializeObject(setting), Encoding.UTF8, "application/json");

            var response = await _client.PutAsync(uri, content);
            // The returned Result is whatever the body deserializes to, whatever the HTTP status
            // code was.
            string resultString = await response.Content.ReadAsStringAsync();
            Result result = JsonConvert.DeserializeObject<Result>(resultString);
            return result;
        }

        public async Task<RegosSetting> CreateRegosSetting(RegosSetting setting)
        {
            var uri = "applicationsetting/regos";

            StringContent content = new StringContent(JsonConvert.SerializeObject(setting), Encoding.UTF8, "application/json");
            // The reply body is parsed back into a RegosSetting, so the caller gets the object as
            // the server returned it, not the instance it passed in.
            var response = await _client.PostAsync(uri, content);
            string resultString = await response.Content.ReadAsStringAsync();
            RegosSetting regosSetting = JsonConvert.DeserializeObject<RegosSetting>(resultString);
            return regosSetting;
        }

        public async Task<Result> UpdateApplicationSetting(ApplicationSetting applicationSetting)
        {
            var uri = "applicationsetting/app";
            StringContent content = new StringContent(JsonConvert.SerializeObject(applicationSetting), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(uri, content);
            string resultString = await response.Content.ReadAsStringAsync();
            Result result = JsonConvert.DeserializeObject<Result>(resultString);
            return result;
        }

        public async Task<bool> UpdateTelegramSetting(TelegramSetting telegramSetting)
        {
            var uri = "applicationsetting/telegram/";
            StringContent content = new StringContent(JsonConvert.SerializeObject(telegramSetting), Encoding.UTF8, "application/json");

            var response = await _client.PutAsync(uri, content);
            // Only the success flag of the status code is returned, and the response body is never
            // read.
            return response.IsSuccessStatusCode;
        }

        public async Task<TelegramSetting> GetTelegramSetting()
        {
            var url = "applicationsetting/telegram";
            return await _client.GetAsync<TelegramSetting>(url);
        }

        public async Task<VATDto> GetVAT()
        {
            var url = "applicationsetting/vat";
            // VAT can only be read through this service, because no method writes to
            // applicationsetting/vat.
            return await _client.GetAsync<VATDto>(url);
        }

        public async Task<bool> UpdateKitchenPrinterSetting(PrinterKitchenSetting printerKitchenSetting)
        {
            var url = "applicationsetting/printer-kitchen";
            StringContent content = new StringContent(JsonConvert.SerializeObject(printerKitchenSetting), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(url, content);
            return response.IsSuccessStatusCode;
        }

        public async Task<PrinterKitchenSetting> GetPrinterKitchenSetting()
        {
            var url = "applicationsetting/printer-kitchen";
            return await _client.GetAsync<PrinterKitchenSetting>(url);
        }

        public async Task<ApplicationSetting> GetApplicationSetting()
        {
            var url = "applicationsetting/app";
            return await _client.GetAsync<ApplicationSetting>(url);
        }

        public async Task<SynchronizationSetting> GetSynchronizationSetting()
        {
            var url = "applicationsetting/synchronization";
            return await _client.GetAsync<SynchronizationSetting>(url);
        }

        public async Task<bool> UpdateSynchronizationSetting(SynchronizationSettingDto synchronizationSettingDto)
        {
            var url = "applicationsetting/synchronization";
            StringContent content = new StringContent(JsonConvert.SerializeObject(synchronizationSettingDto), Encoding.UTF8, "application/json");
            // Writes send a SynchronizationSettingDto, but reads from the same path deserialize
            // into the SynchronizationSetting entity, so a change to either type's JSON shape
            // affects only one direction.
            var response = await _client.PutAsync(url, content);
            return response.IsSuccessStatusCode;
        }
    }
}
