/*
 * Declares four argument-free loaders for warehouse reference data: ingredients, ingredient
 * categories, recipes and unit types, each returned as websocket records.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Shared.Websocket;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface ISynchronizationWarehouseItemApiService
    {
        Task<IEnumerable<WebsocketIngredient>> LoadIngredients();
        Task<IEnumerable<WebsocketIngredientCategory>> LoadIngredientCategories();
        Task<IEnumerable<WebsocketRecipe>> LoadRecipes();
        Task<IEnumerable<WebsocketUnitType>> LoadUnitTypes();
    }
}
