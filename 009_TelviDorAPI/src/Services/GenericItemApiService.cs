/*
 * Adds JSON create and update to the inherited get and delete. Both send the whole model to
 * "{BaseUrl}/" and differ only in POST versus PUT.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.Common;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class GenericItemApiService<TModel> : GetAndDeleteApiService<TModel>, ICreateApiService<TModel>, IUpdateApiService<TModel> where TModel : BaseEntity
    {
        public GenericItemApiService(TelviDorHttpClient httpClient) : base(httpClient) { }

        public async Task<bool> Post(TModel model)
        {
            var url = $"{BaseUrl}/";

            StringContent content = new StringContent(
                JsonConvert.SerializeObject(model),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PostAsync(url, content);

            // Success means exactly 200 OK, not any 2xx. A 201 or 204 reply returns false, unlike
            // Delete, which accepts any success status.
            return res.StatusCode == HttpStatusCode.OK;
        }

        public async Task<bool> Put(TModel model)
        {
            var url = $"{BaseUrl}/";

            StringContent content = new StringContent(
                JsonConvert.SerializeObject(model),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PutAsync(url, content);

            // The same exact-200 rule as Post applies here.
            return res.StatusCode == HttpStatusCode.OK;
        }
    }
}
