/*
 * Declares one handler per entity type received over the websocket. Each takes that entity's
 * websocket model and returns a Result. Favourite products can be handled singly or as a
 * collection, while cancel reasons are handled only as a collection.
 */
using TelviDor.Shared.Responses;
using TelviDor.Shared.Websocket;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IWebsocketCRUDService
    {
        Task<Result> HandleIngredient(WebsocketIngredient ingredient);
        Task<Result> HandleIngredientCategory(WebsocketIngredientCategory ingredientCategory);
        Task<Result> HandleUnitType(WebsocketUnitType unitType);
        Task<Result> HandleRecipe(WebsocketRecipe recipe);
        Task<Result> HandleProvider(WebsocketProvider providerDto);
        Task<Result> HandleTransactionCategory(WebsocketTransactionCategory websocketTransactionCategory);
        Task<Result> HandleTransactionCategoryItem(WebsocketTransactionCategoryItem websocketTransactionCategoryItem);
        Task<Result> HandleAccount(WebsocketAccount account);
        Task<Result> HandlePaymentMethod(WebsocketPaymentMethod websocketPaymentMethod);
        Task<Result> HandleFavouriteProduct(WebsocketFavouriteProduct websocketFavouriteProduct);
        /// <summary>
        /// Takes the same WebsocketFavouriteProduct type as HandleFavouriteProduct, but as a
        /// collection.
        /// </summary>
        Task<Result> HandleFavouriteProducts(IEnumerable<WebsocketFavouriteProduct> websocketFavouriteProducts);
        Task<Result> HandleCancelReasons(IEnumerable<WsCancelReason> wsCancelReasons);
    }
}
