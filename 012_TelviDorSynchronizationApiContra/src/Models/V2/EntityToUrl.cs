/*
 * Maps domain entity type names to API route strings, so a route can be found from an entity's
 * name alone. GetApiUrl reads the static dictionary, and an empty result means the name has no
 * entry.
 */
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public static class EntityToUrl
    {
        /// <summary>
        /// Uses the default ordinal, case-sensitive comparer. GetApiUrl("RecipeItem") returns
        /// "Recipe/item", while "recipeitem" or an unknown name returns string.Empty. A null name
        /// throws ArgumentNullException from TryGetValue.
        /// </summary>
        public static string GetApiUrl(string entityName) =>
            EntityNameToApiUrl.TryGetValue(entityName, out var url)
                ? url
                : string.Empty;

        /// <summary>
        /// Keys come from nameof, so they follow renames of the entity classes. A duplicate key
        /// here would throw during type initialization. The field is public and mutable, so runtime
        /// changes alter every later lookup.
        /// </summary>
        public static Dictionary<string, string> EntityNameToApiUrl = new Dictionary<string, string>
        {
            { nameof(Domain.Entities.PaymentTransaction), "paymentTransaction" },
            { nameof(Domain.Entities.PaymentTransactionCategory), "PaymentTransactionCategory" },
            { nameof(Domain.Entities.ProviderPaymentTransaction), "ProviderPaymentTransaction" },
            { nameof(Domain.Entities.OrderOutCome), "OrderOutcome" },
            { nameof(Domain.Entities.Recipe), "Recipe" },
            { nameof(Domain.Entities.SemiProductCreationContainer), "SemiProductcreation" },
            { nameof(Domain.Entities.ProductGroup), "ProductGroup" },
            {nameof(Domain.Entities.ProductGroupItem), "ProductGroup/item" },
            {nameof(Domain.Entities.Ingredient),"ingredient"},

            {nameof(Domain.Entities.RecipeItem),"Recipe/item" },

            { nameof(Domain.Entities.IngredientSelfPrice),"IngredientSelfPrice"},

            { nameof(Domain.Entities.PaymentTransactionCategoryItem),"PaymentTransactionCategory/item"},

            {nameof(Domain.Entities.OrderDebt),"orderdebt"},

            {nameof(Domain.Entities.PayedOrderDebt),"orderdebt/payedOrderDebt"},

            { nameof(Domain.Entities.PreOrderItem), "PreOrder/item" }


        };
    }
}
