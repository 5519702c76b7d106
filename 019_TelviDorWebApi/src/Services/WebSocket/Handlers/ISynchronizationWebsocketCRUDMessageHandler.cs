/*
 * Declares one async handler for each synchronized entity type that arrives over a websocket. Each
 * handler takes that entity's message model and returns a plain Task with no result.
 */
using TelviDor.Shared.Websocket;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.WebSocket.Handlers
{
    public interface ISynchronizationWebsocketCRUDMessageHandler
    {
        Task HandleProduct(WebsocketProduct product);
        Task HandleCategory(WebsocketCategory category);
        Task HandleWorker(WebsocketWorker websocketWorker);
        Task HandleIngredient(WebsocketIngredient ingredient);
        Task HandleUnitType(WebsocketUnitType unitType);
        Task HandleRecipe(WebsocketRecipe recipe);
        Task HandleProvider(WebsocketProvider provider);
        Task HandleAccount(WebsocketAccount account);
        Task HandleIngredientCategory(WebsocketIngredientCategory websocketIngredientCategoryWeb);
        Task HandleTransactionCategory(WebsocketTransactionCategory websocketTransactionCategory);
        Task HandleTransactionCategoryItem(WebsocketTransactionCategoryItem websocketTransactionCategoryItem);
        Task HandleCancelReason(WsCancelReason wsCancelReason);
        Task HandlePaymentMethod(WebsocketPaymentMethod websocketPaymentMethod);
        Task HandleFavouriteProduct(WebsocketFavouriteProduct websocketFavouriteProduct);
        /// <summary>
        /// Favourite products have two handlers, one for a single item and this one for a sequence,
        /// so a batch can be passed in one call.
        /// </summary>
        Task HandleFavouriteProducts(IEnumerable<WebsocketFavouriteProduct> websocketFavouriteProducts);
    }
}
