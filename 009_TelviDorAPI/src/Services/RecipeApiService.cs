/*
 * Fetches and deletes recipes through the server's recipe endpoints. Each method builds one URL
 * and hands it to the shared TelviDorHttpClient. Lookups by product or ingredient come back
 * wrapped in a Result, and general listing is paged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Services
{
    public class RecipeApiService : IRecipeApiService
    {
        private readonly TelviDorHttpClient _client;
        public RecipeApiService(TelviDorHttpClient httpClient)
        {
            _client = httpClient;
        }

        public Task<Result<EntityRecipeDto>> GetRecipeByProductId(int productId)
        {
            return _client.GetAsync<Result<EntityRecipeDto>>($"recipe/by-product/{productId}");
        }

        public Task<Result<EntityRecipeDto>> GetRecipeByIngredientId(int ingredientId)
        {
            return _client.GetAsync<Result<EntityRecipeDto>>($"recipe/by-ingredient/{ingredientId}");
        }

        public Task<List<RecipeExcelDto>> GetRecipesForExcel(IEnumerable<int> productsIdList, bool replaceSP)
        {
            // replaceSP is interpolated with bool formatting, giving True or False, and each id
            // then adds its own pId parameter. Ids 3 and 7 with replaceSP true give
            // recipe/excel?replaceSP=True&pId=3&pId=7, and an empty list leaves only replaceSP.
            StringBuilder stringBuilder = new StringBuilder($"recipe/excel?replaceSP={replaceSP}");

            for (int i = 0; i < productsIdList.Count(); i++)
            {
                stringBuilder.Append($"&pId={productsIdList.ElementAt(i)}");
            }
            return _client.GetAsync<List<RecipeExcelDto>>(stringBuilder.ToString());
        }

        public Task<PaginationObject<RecipeDto>> Get(int currentPage, int pageSize, string searchingString = null)
        {
            // A null search string becomes empty, and the text is escaped with
            // Uri.EscapeDataString. The searchingString parameter is therefore always sent, and
            // spaces or ampersands in it stay inside the value.
            return _client.GetAsync<PaginationObject<RecipeDto>>($"recipe/?currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}");
        }

        public Task<RecipeDto> GetRecipeWithIngredients(int id)
        {
            return _client.GetAsync<RecipeDto>($"recipe/recipe-with-products/{id}");
        }

        public async Task<bool> Delete(int id)
        {
            // Only the status code decides the result; the response body is ignored.
            return (await _client.DeleteAsync($"recipe/{id}")).IsSuccessStatusCode;
        }
    }
}
