/*
 * Client for ingredient categories. It inherits the paged Get, Delete and the bool-returning Post
 * and Put, and adds Result-returning create and update plus an unpaged list. BaseUrl is left at
 * the type name, so every route starts with "IngredientCategory/".
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class IngredientCategoryApiService : GenericItemApiService<IngredientCategory>, IIngredientCategoryApiService
    {
        public IngredientCategoryApiService(TelviDorHttpClient httpClient) : base(httpClient) { }

        public async Task<Result> CreateIngredientCategory(IngredientCategory ingredientCategory)
        {
            var url = $"{BaseUrl}/";

            StringContent content = new StringContent(
                JsonConvert.SerializeObject(ingredientCategory),
                Encoding.UTF8,
                "application/json");

            var res= await _client.PostAsync(url, content);

            // The Result is read from the body on any status, so a rejected create reports its
            // reason instead of the plain false the inherited Post would give.
            return JsonConvert.DeserializeObject< Result>(await res.Content.ReadAsStringAsync());
        }

        public async Task<List<IngredientCategory>> GetList()
        {
            // Returns every category at once from "IngredientCategory/list", without the paging
            // that the inherited Get applies.
            return await _client.GetAsync< List<IngredientCategory>>($"{BaseUrl}/list");
        }

        public async Task<Result> UpdateIngredientCategory(IngredientCategory ingredientCategory)
        {
            var url = $"{BaseUrl}/";

            var content = new StringContent(
                JsonConvert.SerializeObject(ingredientCategory),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PutAsync(url, content);

            return JsonConvert.DeserializeObject<Result>(await res.Content.ReadAsStringAsync());
        }
    }
}
