/*
 * Posts the server key as JSON {"Key": ...} to the check-key endpoint through a named client from
 * the factory, and deserializes the reply into CheckKeyDto.
 */
using TelviDor.WebApi.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Activation
{
    public class ActivationApiService : IActivationApiService
    {
        private readonly HttpClient _client;

        public ActivationApiService(IHttpClientFactory httpClientFactory)
        {
            this._client = httpClientFactory.CreateClient("Panel.Evnovik");
        }

        public async Task<CheckKeyDto> CheckActivationDataFromServer(string key)
        {
            var url = @"/organization/check-key/";
            var jsonToSend = JsonConvert.SerializeObject(new { Key = key });
            var postContent = new StringContent(jsonToSend,Encoding.UTF8,"application/json");
            // The body is deserialized whatever the status code is. An empty body gives null, and
            // malformed JSON throws back to the caller.
            var resp = await _client.PostAsync(url, postContent);
            var respResult = await resp.Content.ReadAsStringAsync();
            var respParsed = JsonConvert.DeserializeObject<CheckKeyDto>(respResult);
            return respParsed;
        }
    }
}
