/*
 * Client for ingredients under the "ingredient" route, independent of the generic base classes.
 * Writes send an IngredientRequestDto as JSON and return the server's Result. Delete returns
 * Result.Success on any 2xx, and otherwise the Result parsed from the error body. Reads cover the
 * full list, a paged search with category and type filters, and an ingredient's relations and
 * related recipes.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class IngredientApiSerivce : IIngredientApiSerivce
    {
        private TelviDorHttpClient _client;
        public string BaseUrl { get; set; } = "ingredient";

        public IngredientApiSerivce(TelviDorHttpClient httpClient)
        {
            _client = httpClient;
        }

        public async Task<IEnumerable<IngredientDto>> GetAllIngredients()
        {
            var url = $"{BaseUrl}/all";

            return await _client.GetAsync<IEnumerable<IngredientDto>>(url);
        }

        public async Task<Result> DeleteIngredient(Ingredient model)
        {
            var url = $"{BaseUrl}/{model.Id}/";

            var res = await _client.DeleteAsync(url);

            if (res.IsSuccessStatusCode)
            {
                // On success the body is not read at all, so any reply content from the server
                // never reaches the caller.
                return Result.Success;
            }

            return JsonConvert.DeserializeObject<Result>(await res.Content.ReadAsStringAsync());
        }

        public async Task<Result> CreateIngredient(IngredientRequestDto ingredientDto)
        {
            var url = $"{BaseUrl}/";

            StringContent content = new StringContent(
                JsonConvert.SerializeObject(ingredientDto),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PostAsync(url, content);

            // The body is deserialized whatever the status, so both success and failure details
            // come from the server's Result.
            return JsonConvert.DeserializeObject<Result>(await res.Content.ReadAsStringAsync());
        }

        public async Task<Result> UpdateIngredient(IngredientRequestDto ingredientDto)
        {
            var url = $"{BaseUrl}/";

            var content = new StringContent(
                JsonConvert.SerializeObject(ingredientDto),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PutAsync(url, content);

            // This is the same route as CreateIngredient, and the PUT verb marks it as an update.
            return JsonConvert.DeserializeObject<Result>(await res.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// categroyId and type are always sent, and their defaults of 0 and -1 pass through as they
        /// are. A search for "a&amp;b" is sent as "a%26b".
        /// </summary>
        public async Task<PaginationObject<IngredientDto>> Get(int currentPage, int pageSize, string searchingString, int categroyId = 0, int type = -1)
        {
            // searchingString is URL-encoded so that reserved characters stay part of the term.
            var url = $"{BaseUrl}/?currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}&categoryId={categroyId}&type={type}";

            return await _client.GetAsync<PaginationObject<IngredientDto>>(url);
        }

        public async Task<IngredientRelationDto> GetIngredientRelations(int id)
        {
            // Id 12 gives "ingredient/12/relations". The related-recipes call below uses the same
            // id-in-path pattern.
            var url = $"{BaseUrl}/{id}/relations";

            return await _client.GetAsync<IngredientRelationDto>(url);
        }

        public async Task<List<IngredientInRecipeDto>> GetIngredientInRecipes(int ingredientId)
        {
            var url = $"{BaseUrl}/{ingredientId}/related-recipes";

            return await _client.GetAsync<List<IngredientInRecipeDto>>(url);
        }
    }
}
