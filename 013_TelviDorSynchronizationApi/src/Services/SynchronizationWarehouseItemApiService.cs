/*
 * Loads reference lists of websocket models from the synchronization service: ingredient
 * categories, ingredients, recipes and unit types. Each method issues a GET on a fixed,
 * parameterless path through the shared client's typed GetAsync and returns the deserialized
 * sequence as provided.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Shared.Websocket;

namespace TelviDor.Synchronization.Api.Services
{
    public class SynchronizationWarehouseItemApiService : ISynchronizationWarehouseItemApiService
    {
        private readonly SynchronizationHttpClient _client;

        public SynchronizationWarehouseItemApiService(SynchronizationHttpClient client)
        {
            _client = client;
        }

        public async Task<IEnumerable<WebsocketIngredientCategory>> LoadIngredientCategories()
        {
            var uri = "ingredientCategory/list";
            return await _client.GetAsync<IEnumerable<WebsocketIngredientCategory>>(uri);
        }

        public async Task<IEnumerable<WebsocketIngredient>> LoadIngredients()
        {
            // Ingredients come from the "list2" path rather than "list" as the other three do. The
            // interpolation has no placeholders, so the path is a constant.
            var uri = $"ingredient/list2";
            return await _client.GetAsync<IEnumerable<WebsocketIngredient>>(uri);
        }

        public async Task<IEnumerable<WebsocketRecipe>> LoadRecipes()
        {
            var uri = "recipe/list";
            return await _client.GetAsync<IEnumerable<WebsocketRecipe>>(uri);
        }

        public async Task<IEnumerable<WebsocketUnitType>> LoadUnitTypes()
        {
            var uri = "unitType/list";
            return await _client.GetAsync<IEnumerable<WebsocketUnitType>>(uri);
        }
    }
}
