/*
 * Applies entity changes received over the websocket to the local SynchronizationDbContext, with
 * one handler per kind: ingredients, recipes, unit types, ingredient categories, providers,
 * transaction categories and their items, accounts, payment methods, favourite products and cancel
 * reasons. A handler finds the stored row by the incoming id (ArticulId, GuidId for payment
 * methods, SyncId for cancel reasons). It creates the row when absent, otherwise copies the
 * incoming fields onto it, then saves through the shared context. Referenced rows such as unit
 * types, categories, products and accounts are resolved by their ArticulId, and a missing one ends
 * the call with a failed Result before the save. Cancel reasons are the exception: their missing
 * accounts are created instead. Recipes also have their items diffed against the stored ones, get
 * a snapshot through IRecipeService when items change, and have the product self price
 * recalculated after the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Price;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Websocket;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services
{
    public class WebsocketCRUDService : IWebsocketCRUDService
    {
        /// <summary>
        /// Every handler shares this one context; a call that fails after staging changes returns
        /// without saving, so those tracked changes stay in the context and go out with the next
        /// SaveChangesAsync on it.
        /// </summary>
        private readonly SynchronizationDbContext _dbContext;
        private readonly ILogger<WebsocketCRUDService> _logger;
        private readonly IRecipeService _recipeService;
        private readonly IProductPriceCalculator _productPriceCalculator;

        public WebsocketCRUDService(SynchronizationDbContext dbContext,
            ILogger<WebsocketCRUDService> logger,
            IRecipeService recipeService,
            IProductPriceCalculator productPriceCalculator)
        {
            _dbContext = dbContext;
            _logger = logger;
            this._recipeService = recipeService;
            this._productPriceCalculator = productPriceCalculator;
        }

        /// <summary>
        /// Upserts an ingredient by ArticulId, replaces its category links when categories are
        /// sent, and then upserts its packings; it fails without saving when the unit type or any
        /// category is unknown.
        /// </summary>
        public async Task<Result> HandleIngredient(WebsocketIngredient ingredientWeb)
        {
            var ingredient = await _dbContext.Ingredients.FirstOrDefaultAsync(x => x.ArticulId == ingredientWeb.Id);
            // The unit type is resolved even when the ingredient already exists, so an update
            // whose UnitTypeId is not yet synchronized fails rather than keeping the old unit
            // type.
            var unitTypeInDb = await _dbContext.UnitTypes
                .FirstOrDefaultAsync(x => x.ArticulId == ingredientWeb.UnitTypeId);
            
            if (unitTypeInDb == null)
                return Result.CreateFail($"UnitType not found with articulId = {ingredientWeb.UnitTypeId}");

            if (ingredient == null)
            {
                ingredient = new Ingredient
                {
                    ArticulId = ingredientWeb.Id,
                    IngredientType = (TelviDor.Domain.Enumerations.IngredientType) ingredientWeb.IngredientType,
                    MinRemainderLimit = ingredientWeb.Limit,
                    Title = ingredientWeb.Title,
                    UnitTypeId = unitTypeInDb.Id,
                    IsDeleted = ingredientWeb.IsDeleted,
                    MaxPrice = ingredientWeb.MaxPrice,
                    UseScalesForInventory = ingredientWeb.UseScalesForInventory,
                    WeightPerUnitKg = ingredientWeb.WeightPerUnitKg,
                    PackageCode = ingredientWeb.PackageCode,
                    Icps = ingredientWeb.Icps,
                    BarCode = ingredientWeb.Barcode
                };
                _dbContext.Add(ingredient);
            }
            else
            {
                // The update branch copies the same fields as the creation branch; only ArticulId
                // stays as it was, since it is the lookup key.
                ingredient.IngredientType = (TelviDor.Domain.Enumerations.IngredientType) ingredientWeb.IngredientType;
                ingredient.MinRemainderLimit = ingredientWeb.Limit;
                ingredient.Title = ingredientWeb.Title;
                ingredient.UnitTypeId = unitTypeInDb.Id;
                ingredient.IsDeleted = ingredientWeb.IsDeleted;
                ingredient.MaxPrice = ingredientWeb.MaxPrice;
                ingredient.UseScalesForInventory = ingredientWeb.UseScalesForInventory;
                ingredient.WeightPerUnitKg = ingredientWeb.WeightPerUnitKg;
                ingredient.Icps = ingredientWeb.Icps;
                ingredient.BarCode = ingredientWeb.Barcode;
                ingredient.PackageCode = ingredientWeb.PackageCode;
            }

            // A null CategoriesId leaves the stored links untouched, while an empty list removes
            // them all: the helper deletes the old links and builds no new ones.
            if (ingredientWeb.CategoriesId != null)
            {
                // For a new ingredient ingredient.Id is still 0 here because nothing has been
                // saved yet, so the helper skips deleting old links and builds links with
                // IngredientId 0.
                var categoryIngredientResult = await HadleIngredientCategoryIngredient(ingredient.Id, ingredientWeb);
                if (!categoryIngredientResult.IsSuccess)
                    return categoryIngredientResult;

                // Assigning the links to the ingredient's navigation collection lets EF Core fill
                // in the real IngredientId when the new ingredient is inserted, which the 0 set by
                // the helper could not do.
                ingredient.IngredientCategoryIngredients = categoryIngredientResult.Value;
                _dbContext.IngredientCategoryIngredinets.AddRange(categoryIngredientResult.Value);
            }
            // This save has to come before the packings loop, because a new ingredient only gets
            // its generated Id here and each packing copies ingredient.Id as its foreign key.
            await _dbContext.SaveChangesAsync();

            if (ingredientWeb.Packages != null)
            {
                foreach (var packaging in ingredientWeb.Packages)
                {
                    // Packings are matched by their own ArticulId alone, not by ingredient, so a
                    // stored packing sent under another ingredient is moved to this one by the
                    // IngredientId assignment below.
                    var ip = await _dbContext.IngredientPackings.FirstOrDefaultAsync(t => t.ArticulId == packaging.Id);
                    if (ip == null)
                    {
                        ip = new IngredientPacking();
                    }
                    ip.IngredientId = ingredient.Id;
                    ip.IsDeleted = packaging.IsDeleted;
                    ip.Netto = packaging.Netto;
                    ip.Brutto = packaging.Brutto;
                    ip.Coefficient = packaging.Coefficient;
                    ip.Tare = packaging.Tare;
                    ip.Title = packaging.Title;
                    ip.ArticulId = packaging.Id;
                    ip.BarCode = packaging.BarCode;

                    // Id 0 means the packing came from the constructor above and is not tracked
                    // yet; packings that were found are already tracked, so the property changes
                    // are enough for the save.
                    if (ip.Id == 0)
                    {
                        _dbContext.IngredientPackings.Add(ip);
                    }
                }
                await _dbContext.SaveChangesAsync();
            }
           

            return Result.Success;
        }

        /// <summary>
        /// Builds the replacement category links for an ingredient. It stages removal of the
        /// current links and resolves each incoming category by ArticulId, so the caller's
        /// SaveChangesAsync commits the removals and additions together.
        /// </summary>
        private async Task<Result<List<IngredientCategoryIngredient>>> HadleIngredientCategoryIngredient(int ingredientId, WebsocketIngredient ingredientWeb)
        {
            // An ingredientId of 0 means the ingredient is not stored yet and so has no links to
            // remove.
            if (ingredientId != 0)
            {
                var currentExistedCategoryIngradients = await _dbContext.IngredientCategoryIngredinets
                    .Where(x => x.IngredientId == ingredientId)
                    .ToListAsync();
                
                // All old links are dropped and not diffed. Example: stored links to categories 5
                // and 7 and incoming [7, 9] give two removals and two new links, one for 7 and one
                // for 9.
                _dbContext.IngredientCategoryIngredinets.RemoveRange(currentExistedCategoryIngradients);
            }
            
            var categoryIngredients = new List<IngredientCategoryIngredient>();
            foreach (var id in ingredientWeb.CategoriesId)
            {
                var ingredientCategory = await _dbContext.IngredientCategories
                    .FirstOrDefaultAsync(x => x.ArticulId == id);

                // The first unknown category ends the method with a failure; the removals above
                // stay staged but are not saved by this call.
                if (ingredientCategory == null)
                {
                    return Result<List<IngredientCategoryIngredient>>.CreateFail($"Ingredient category with id {id} not found");

                }
                
                categoryIngredients.Add(new IngredientCategoryIngredient
                {
                    IngredientCategoryId = ingredientCategory.Id,
                    IngredientId = ingredientId
                });
            }

            return Result<List<IngredientCategoryIngredient>>.CreateSuccess(categoryIngredients);
        }

        /// <summary>
        /// Upserts or deletes the recipe of exactly one owner, a product or an ingredient, and
        /// syncs its items. For a kept recipe it writes a snapshot when needed and then
        /// recalculates the product self price.
        /// </summary>
        public async Task<Result> HandleRecipe(WebsocketRecipe recipeWeb)
        {
            Product product = null;
            Ingredient ingredient = null;
            // Each id that is sent must resolve to a stored row, otherwise the call fails right
            // away.
            if (recipeWeb.ProductId != null)
            {
                product = await _dbContext.Products.FirstOrDefaultAsync(x => x.ArticulId == recipeWeb.ProductId);
                if (product == null) return Result.CreateFail($"Product doesnt exist {recipeWeb.ProductId}");
            }

            if (recipeWeb.IngredientId != null)
            {
                ingredient = await _dbContext.Ingredients.FirstOrDefaultAsync(x => x.ArticulId == recipeWeb.IngredientId);
                if (ingredient == null) return Result.CreateFail($"Ingredient doesnt exist {recipeWeb.IngredientId}");
            }

            // Exactly one owner is allowed. Example: ProductId 12 and IngredientId null passes,
            // both set fails here, and both null fails on the next check.
            if (ingredient != null && product != null)
                return Result.CreateFail($"Both product {product.Id} and ingredient {ingredient.Id} have values");

            if (ingredient == null && product == null)
                return Result.CreateFail($"Both product {recipeWeb.ProductId} and ingredient {recipeWeb.IngredientId} doesnt have values");

            // The stored recipe is looked up by the internal key of whichever owner was resolved,
            // not by recipeWeb.Id.
            var recipe = await _dbContext.Recipes.WhereIf(product != null, t => t.ProductId == product.Id)
                .WhereIf(ingredient != null, t => t.IngredientId == ingredient.Id).FirstOrDefaultAsync();

            // When no recipe is stored, 0 is passed; the items helper then returns new items
            // without adding them to the context, and they are saved through the new recipe's
            // RecipeItems collection.
            var handlingResult = await HandleRecipeItems(recipeWeb.RecipeItems, recipe?.Id ?? 0);
            if (!handlingResult.IsSuccess)
            {
                // Only the message of the failed item result is passed on; item changes staged
                // before the failure are not saved here.
                return Result.CreateFail(handlingResult.Message);
            }


            IRecipe recipeP = null;
            // A deletion for a recipe that is not stored is a no-op and still succeeds. Items
            // removed by HandleRecipeItems are saved together with the recipe removal.
            if (recipeWeb.IsDeleted)
            {
                if (recipe != null) _dbContext.Remove(recipe);
                await _dbContext.SaveChangesAsync();
            }
            else
            {
                if (recipe == null)
                {
                    // New items reach the database through this RecipeItems assignment, because
                    // the helper did not add them itself when recipeId was 0.
                    recipe = new Recipe
                    {
                        ArticulId = recipeWeb.Id,
                        Created = DateTime.Now,
                        ProductId = product?.Id,
                        IngredientId = ingredient?.Id,
                        PortionYield = recipeWeb.PortionYield,
                        RecipeItems = handlingResult.Value.newCreatedRecipeItem,
                        WriteOffMethod = recipeWeb.WriteOffMethod
                    };
                    _dbContext.Add(recipe);

                    // The presentation is built before SaveChangesAsync from the same in-memory
                    // values the new recipe holds.
                    recipeP = new RecipePresentation(
                        recipe.Created,
                        recipe.WriteOffMethod,
                        recipe.ProductId,
                        recipe.IngredientId,
                        recipe.PortionYield, handlingResult.Value.newCreatedRecipeItem.Select(item => new RecipeItemPresentation(
                            item.Id,
                            item.QuantityInPackaging,
                            item.ColdPreparationLoss,
                            item.HotPreparationLoss,
                            item.Gross,
                            item.Net,
                            item.Yield,
                            item.RecipeId,
                            item.IngredientId)));
                    // A new recipe always gets a snapshot, whatever its items.
                    await _recipeService.CreateRecipeSnapShoot(recipeP);
                }
                else
                {
                    // Portion yield and write-off method are overwritten here, but on their own
                    // they do not cause a snapshot; only added, changed or removed items do.
                    recipe.PortionYield = recipeWeb.PortionYield;
                    recipe.WriteOffMethod = recipeWeb.WriteOffMethod;

                    // The presentation lists every item the recipe keeps, leaving out deleted
                    // ones. Example: stored A, B, C and incoming A (changed), B (same), D give
                    // updated [A], new [D], unchanged [B] and deleted [C], so it holds A, D, B.
                    var recipeItems = handlingResult.Value.updatedRecipeItem
                        .Concat(handlingResult.Value.newCreatedRecipeItem)
                        .Concat(handlingResult.Value.notUpdatedDeletedOrCreatedItems)
                        .Select(item => new RecipeItemPresentation(
                            item.Id,
                            item.QuantityInPackaging,
                            item.ColdPreparationLoss,
                            item.HotPreparationLoss,
                            item.Gross,
                            item.Net,
                            item.Yield,
                            item.RecipeId,
                            item.IngredientId)).ToList();

                    recipeP = new RecipePresentation( 
                        recipe.Created, 
                        recipe.WriteOffMethod, 
                        recipe.ProductId, 
                        recipe.IngredientId, 
                        recipe.PortionYield, 
                        recipeItems);

                    if (recipeWeb.IsDeleted)
                    {
                        _dbContext.Remove(recipe);
                    }
                    else if (handlingResult.Value.updatedRecipeItem.Any() || handlingResult.Value.newCreatedRecipeItem.Any() || handlingResult.Value.deletedRecipeItem.Any())
                    {
                        // The snapshot is requested only when the item diff found at least one
                        // addition, change or removal.
                        await _recipeService.CreateRecipeSnapShoot(recipeP);
                    }
                }

                // This save commits the recipe fields together with the item additions, updates
                // and removals staged by HandleRecipeItems.
                await _dbContext.SaveChangesAsync();
                // recipeP is set in both the create and the update branch, so the self price is
                // recalculated for every recipe that is not deleted, and only after the save.
                if (recipeP != null)
                {
                    await _productPriceCalculator.RecalculateProductSelfPrice(recipeP);
                }
            }

            return Result.Success;
        }

        /// <summary>
        /// Diffs incoming items against the items stored for recipeId and sorts them into new,
        /// updated, unchanged and deleted lists. It stages the matching context changes but never
        /// saves.
        /// </summary>
        private async Task<Result<(List<RecipeItem> newCreatedRecipeItem, List<RecipeItem> updatedRecipeItem, List<RecipeItem> notUpdatedDeletedOrCreatedItems, List<RecipeItem> deletedRecipeItem)>>
            HandleRecipeItems(IEnumerable<WebsocketRecipeItem> websocketRecipeItems, int recipeId)
        {
            var newCreatedRecipeItem = new List<RecipeItem>();
            var updatedRecipeItem = new List<RecipeItem>();
            var removedRecipeItem = new List<RecipeItem>();
            var notUpdatedDeletedOrCreatedItems = new List<RecipeItem>();
            // The loop removes each matched item from this list, so whatever is left afterwards is
            // a stored item that was not sent and gets deleted.
            var allRecipeItems = await _dbContext.RecipeItems.Where(x=>x.RecipeId == recipeId).ToListAsync();
            
            foreach (var item in websocketRecipeItems)
            {
                // Items reference ingredients by ArticulId, and the first unknown ingredient fails
                // the whole diff.
                var ingredient = await _dbContext.Ingredients.FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);
                if (ingredient == null)
                {
                    return Result<(List<RecipeItem>, List<RecipeItem>, List<RecipeItem>, List<RecipeItem>)>.CreateFail($"ingredient doesnt exist {item.IngredientId}");
                }
                // Matching is by ingredient, not by the item's ArticulId, so two incoming items
                // for one ingredient match only once: the second finds no stored match and becomes
                // a new item.
                var recipeItem = allRecipeItems.FirstOrDefault(x => x.IngredientId == ingredient.Id);


                if (recipeItem == null)
                {
                    recipeItem = new RecipeItem
                    {
                        IngredientId = ingredient.Id,
                        ArticulId = item.Id,
                        RecipeId = recipeId,
                        HotPreparationLoss = item.HotPreparationLoss,
                        ColdPreparationLoss = item.ColdPreparationLoss,
                        QuantityInPackaging = item.QuantityInPackaging,
                        Net = item.Net,
                        Gross = item.Gross,
                        Yield = item.Yield
                    };
                    newCreatedRecipeItem.Add(recipeItem);
                    // With recipeId 0 the new item is only returned to the caller, which attaches
                    // it through the new recipe's RecipeItems instead of adding it here.
                    if (recipeId > 0)
                    {
                        _dbContext.RecipeItems.Add(recipeItem);
                    }
                }
                else
                {
                    // Only these six numeric fields count as a change; a matched item keeps its
                    // stored ArticulId even if the incoming one differs.
                    if (recipeItem.HotPreparationLoss != item.HotPreparationLoss ||
                        recipeItem.ColdPreparationLoss != item.ColdPreparationLoss ||
                        recipeItem.QuantityInPackaging != item.QuantityInPackaging ||
                        recipeItem.Yield != item.Yield ||
                        recipeItem.Gross != item.Gross ||
                        recipeItem.Net != item.Net)
                    {
                        recipeItem.HotPreparationLoss = item.HotPreparationLoss;
                        recipeItem.ColdPreparationLoss = item.ColdPreparationLoss;
                        recipeItem.QuantityInPackaging = item.QuantityInPackaging;
                        recipeItem.Net = item.Net;
                        recipeItem.Yield = item.Yield;
                        recipeItem.Gross = item.Gross;
                        updatedRecipeItem.Add(recipeItem);
                    }
                    else
                    {
                        notUpdatedDeletedOrCreatedItems.Add(recipeItem);
                    }

                    // Removing the matched item keeps it out of the deletion pass below.
                    allRecipeItems.Remove(recipeItem);
                }
            }

            // Each stored item that was not sent is both reported as deleted and staged for
            // removal.
            foreach (var item in allRecipeItems)
            {
                removedRecipeItem.Add(item);
                _dbContext.RecipeItems.Remove(item);
            }

            return Result<(List<RecipeItem>, List<RecipeItem>, List<RecipeItem>, List<RecipeItem>)>.CreateSuccess(
                (newCreatedRecipeItem, updatedRecipeItem, notUpdatedDeletedOrCreatedItems, removedRecipeItem));
        }

        /// <summary>
        /// Upserts a unit type by ArticulId while allowing at most one unit type whose
        /// SystemUnitType is Kg.
        /// </summary>
        public async Task<Result> HandleUnitType(WebsocketUnitType unitTypeWeb)
        {
            var unitType = await _dbContext.UnitTypes.FirstOrDefaultAsync(x => x.ArticulId == unitTypeWeb.Id);
            if (unitType == null)
            {
                if (unitTypeWeb.SystemUnitType == TelviDor.Domain.Enumerations.SystemUnitType.Kg)
                {
                    // Example: if a stored unit type already is Kg, a new incoming unit type
                    // marked Kg is rejected and nothing is saved.
                    if (await _dbContext.UnitTypes.AnyAsync(t =>
                        t.SystemUnitType == TelviDor.Domain.Enumerations.SystemUnitType.Kg))
                        return Result.CreateFail("SystemUnitType.Kg already exist");
                }

                unitType = new UnitType
                {
                    ArticulId = unitTypeWeb.Id,
                    IsDeleted = unitTypeWeb.IsDeleted,
                    Title = unitTypeWeb.Title,
                    SystemUnitType = unitTypeWeb.SystemUnitType
                };

                _dbContext.Add(unitType);
            }
            else
            {
                if (unitTypeWeb.SystemUnitType == TelviDor.Domain.Enumerations.SystemUnitType.Kg)
                {
                    // The unit type being updated is excluded, so a Kg unit type can be sent again
                    // as Kg; it fails only when another row already is Kg.
                    if (await _dbContext.UnitTypes.AnyAsync(t =>
                            t.SystemUnitType == TelviDor.Domain.Enumerations.SystemUnitType.Kg &&
                            t.Id != unitType.Id))
                        return Result.CreateFail("SystemUnitType.Kg already exist");
                }

                unitType.IsDeleted = unitTypeWeb.IsDeleted;
                unitType.Title = unitTypeWeb.Title;
                unitType.SystemUnitType = unitTypeWeb.SystemUnitType;
            }

            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }

        /// <summary>
        /// Plain upsert of an ingredient category by ArticulId, copying IsActive, IsDeleted and
        /// Title.
        /// </summary>
        public async Task<Result> HandleIngredientCategory(WebsocketIngredientCategory ingredientCategoryWeb)
        {
            var ingredientCategory = await _dbContext.IngredientCategories
                .FirstOrDefaultAsync(x => x.ArticulId == ingredientCategoryWeb.Id);

            if (ingredientCategory == null)
            {
                ingredientCategory = new IngredientCategory
                {
                    ArticulId = ingredientCategoryWeb.Id,
                    IsActive = ingredientCategoryWeb.IsActive,
                    IsDeleted = ingredientCategoryWeb.IsDeleted,
                    Title = ingredientCategoryWeb.Title
                };
                _dbContext.Add(ingredientCategory);
            }
            else
            {
                ingredientCategory.IsDeleted = ingredientCategoryWeb.IsDeleted;
                ingredientCategory.Title = ingredientCategoryWeb.Title;
                ingredientCategory.IsActive = ingredientCategoryWeb.IsActive;
            }

            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Upserts a provider by ArticulId, with CreatedAt taken from local time on creation.
        /// </summary>
        public async Task<Result> HandleProvider(WebsocketProvider providerDto)
        {
            var provider = await _dbContext.Providers.FirstOrDefaultAsync(x => x.ArticulId == providerDto.Id);
            if (provider == null)
            {
                provider = new Provider
                {
                    ArticulId = providerDto.Id,
                    Balance = providerDto.Balance,
                    IsDeleted = providerDto.IsDeleted,
                    CreatedAt = DateTime.Now,
                    Name = providerDto.Name,
                    OrganizationName = providerDto.OrganizationName,
                    PhoneNumber = providerDto.PhoneNumber
                };
                _dbContext.Providers.Add(provider);
            }
            else
            {
                // An existing provider takes only these three fields; Balance and Name are set
                // only when the provider is created.
                provider.IsDeleted = providerDto.IsDeleted;
                provider.OrganizationName = providerDto.OrganizationName;
                provider.PhoneNumber = providerDto.PhoneNumber;
            }

            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Upserts a payment transaction category by ArticulId. An unknown category with a type
        /// other than None is not created; instead a stored default category is found through its
        /// items and linked to the incoming ArticulId.
        /// </summary>
        public async Task<Result> HandleTransactionCategory(WebsocketTransactionCategory websocketTransactionCategory)
        {
            var transactionCategory = await _dbContext.PaymentTransactionCategories.FirstOrDefaultAsync(x =>
                x.ArticulId == websocketTransactionCategory.Id);

            if (transactionCategory == null)
            {
                if (websocketTransactionCategory.ItemCategoryType !=
                    TelviDor.Domain.Enumerations.PaymentTransactionCategoryType.None)
                {
                    // The category key comes from the first item of the requested type; when no
                    // item has that type, FirstOrDefaultAsync yields 0 for the int key and the
                    // lookup below runs with Id 0.
                    var categoryId = await _dbContext.PaymentTransactionCategoryItems
                        .Where(t => t.TransactionCategoryType == websocketTransactionCategory.ItemCategoryType)
                        .Select(t => t.PaymentTransactionCategoryId)
                        .FirstOrDefaultAsync();

                    transactionCategory = await _dbContext.PaymentTransactionCategories
                        .SingleOrDefaultAsync(t => t.Id == categoryId);
                    // An incoming typed category with no matching stored category is logged and
                    // fails instead of being created.
                    if (transactionCategory == null)
                    {
                        _logger.LogError(
                            "Категория транзакции с типом {Type} и с id {Id} не удалось найти по умолчанию",
                            websocketTransactionCategory.ItemCategoryType.ToString(),
                            websocketTransactionCategory.Id);
                        return Result.CreateFail("Не удалось найти категорию по умолчанию");
                    }

                    // When a default category is adopted, only ArticulId, Title and Type are
                    // copied; its IsDeleted and IsMain stay as stored.
                    transactionCategory.ArticulId = websocketTransactionCategory.Id;
                    transactionCategory.Title = websocketTransactionCategory.Title;
                    transactionCategory.Type = websocketTransactionCategory.Type;
                }
                else
                {
                    transactionCategory = new PaymentTransactionCategory
                    {
                        ArticulId = websocketTransactionCategory.Id,
                        IsDeleted = websocketTransactionCategory.IsDeleted,
                        IsMain = websocketTransactionCategory.IsMain,
                        Title = websocketTransactionCategory.Title,
                        Type = websocketTransactionCategory.Type
                    };
                    _dbContext.Add(transactionCategory);
                }
            }
            else
            {
                transactionCategory.Title = websocketTransactionCategory.Title;
                transactionCategory.IsDeleted = websocketTransactionCategory.IsDeleted;
                transactionCategory.IsMain = websocketTransactionCategory.IsMain;
                transactionCategory.ArticulId = websocketTransactionCategory.Id;
                transactionCategory.Type = websocketTransactionCategory.Type;
            }

            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Upserts a transaction category item by ArticulId under a parent category given by its
        /// ArticulId; a typed item that is unknown adopts the stored default item of that type
        /// inside the parent.
        /// </summary>
        public async Task<Result> HandleTransactionCategoryItem(WebsocketTransactionCategoryItem websocketTransactionCategoryItem)
        {
            var category = await _dbContext.PaymentTransactionCategories
                .FirstOrDefaultAsync(x => x.ArticulId == websocketTransactionCategoryItem.CategoryId);
            // A CategoryId of 0 is rejected even when a category with ArticulId 0 is stored.
            if (category == null || websocketTransactionCategoryItem.CategoryId == 0)
            {
                return Result.CreateFail($"Transaction category with id {websocketTransactionCategoryItem.CategoryId} not found");
            }

            var transactionCategoryItem = await _dbContext.PaymentTransactionCategoryItems
                .FirstOrDefaultAsync(x => x.ArticulId == websocketTransactionCategoryItem.Id);

            if (transactionCategoryItem == null)
            {
                if (websocketTransactionCategoryItem.CategoryType !=
                    TelviDor.Domain.Enumerations.PaymentTransactionCategoryType.None)
                {
                    // The search is limited to the resolved parent, so one type can have a default
                    // item under each category.
                    transactionCategoryItem = await _dbContext.PaymentTransactionCategoryItems
                        .SingleOrDefaultAsync(t =>
                            t.TransactionCategoryType == websocketTransactionCategoryItem.CategoryType
                            && t.PaymentTransactionCategoryId == category.Id);

                    if (transactionCategoryItem == null)
                    {
                        _logger.LogError(
                            "Подкатегория категории {Category} {Id} с типом {Type} и с id {Id} не удалось найти по умолчанию",
                            category.Title, category.Id, websocketTransactionCategoryItem.CategoryType,
                            websocketTransactionCategoryItem.Id);
                        return Result.CreateFail("Не удалось найти подкатегорию по умолчанию");
                    }

                    // An adopted default item takes only the new ArticulId and Title; its
                    // DisplayInTheCash and IsDeleted stay as stored.
                    transactionCategoryItem.ArticulId = websocketTransactionCategoryItem.Id;
                    transactionCategoryItem.Title = websocketTransactionCategoryItem.Title;
                }
                else
                {
                    transactionCategoryItem = new PaymentTransactionCategoryItem
                    {
                        ArticulId = websocketTransactionCategoryItem.Id,
                        DisplayInTheCash = websocketTransactionCategoryItem.DisplayInCashbox,
                        PaymentTransactionCategoryId = category.Id,
                        IsDeleted = websocketTransactionCategoryItem.IsDeleted,
                        Title = websocketTransactionCategoryItem.Title,
                        TransactionCategoryType = websocketTransactionCategoryItem.CategoryType
                    };
                    _dbContext.Add(transactionCategoryItem);
                }
            }
            else
            {
                // An update does not change the item's category type or parent category.
                transactionCategoryItem.Title = websocketTransactionCategoryItem.Title;
                transactionCategoryItem.DisplayInTheCash = websocketTransactionCategoryItem.DisplayInCashbox;
                transactionCategoryItem.IsDeleted = websocketTransactionCategoryItem.IsDeleted;
                transactionCategoryItem.ArticulId = websocketTransactionCategoryItem.Id;
            }

            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }

        /// <summary>
        /// Upserts an account by ArticulId; a new account starts with IsMain false and a zero
        /// StartingBalance.
        /// </summary>
        public async Task<Result> HandleAccount(WebsocketAccount websocketAccount)
        {
            var account = await _dbContext.Accounts.FirstOrDefaultAsync(x => x.ArticulId == websocketAccount.Id);
            if (account == null)
            {
                account = new Account
                {
                    ArticulId = websocketAccount.Id,
                    HidenAccount = websocketAccount.HideAccount,
                    Balance = websocketAccount.Balance,
                    IsDeleted = websocketAccount.IsDeleted,
                    IsMain = false,
                    StartingBalance = decimal.Zero,
                    Title = websocketAccount.Title,
                    Type = websocketAccount.Type
                };
                _dbContext.Accounts.Add(account);
            }
            else
            {
                // Balance is copied only at creation, so an existing account keeps its stored
                // balance.
                account.Type = websocketAccount.Type;
                account.IsDeleted = websocketAccount.HideAccount;
                account.HidenAccount = websocketAccount.HideAccount;
                account.Title = websocketAccount.Title;
                account.IsDeleted = websocketAccount.IsDeleted;
            }

            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Upserts a payment method keyed by GuidId and not ArticulId, linked to an account given
        /// by ArticulId; main methods keep some of their stored settings.
        /// </summary>
        public async Task<Result> HandlePaymentMethod(WebsocketPaymentMethod websocketPaymentMethod)
        {
            var paymentMethod =
                await _dbContext.PaymentMethods.FirstOrDefaultAsync(t => t.GuidId == websocketPaymentMethod.GuidId);

            var account =
                await _dbContext.Accounts.FirstOrDefaultAsync(t => t.ArticulId == websocketPaymentMethod.AccountId);

            // The account must exist even when only an existing method's title is changing,
            // otherwise the whole call fails.
            if (account == null)
            {
                return Result.CreateFail($"Account with id {websocketPaymentMethod.AccountId} not found");
            }

            // A new method starts with NeedSync false.
            if (paymentMethod == null)
            {
                paymentMethod = new PaymentMethod
                {
                    GuidId = websocketPaymentMethod.GuidId,
                    AccountId = account.Id,
                    IsDeleted = websocketPaymentMethod.IsDeleted,
                    Title = websocketPaymentMethod.Title,
                    NeedSync = false,
                    Type = websocketPaymentMethod.Type,
                    IsAvailableOnPos = websocketPaymentMethod.IsAvailableOnPos,
                    IsFiscalizedExternally = websocketPaymentMethod.IsFiscalizedExternally,
                    IsFiscal = websocketPaymentMethod.IsFiscal
                };
                _dbContext.PaymentMethods.Add(paymentMethod);
            }
            else
            {
                paymentMethod.Title = websocketPaymentMethod.Title;
                paymentMethod.IsFiscalizedExternally = websocketPaymentMethod.IsFiscalizedExternally;
                paymentMethod.IsFiscal = websocketPaymentMethod.IsFiscal;
                
                // The POS availability of the main card and main cash methods is never changed by
                // incoming data.
                if (!paymentMethod.IsCardMain && !paymentMethod.IsCashMain)
                {
                    paymentMethod.IsAvailableOnPos = websocketPaymentMethod.IsAvailableOnPos;
                }

                // A main method keeps its type, account and deletion flag, so it cannot be deleted
                // or moved to another account through this handler.
                if (!paymentMethod.IsMain)
                {
                    paymentMethod.Type = websocketPaymentMethod.Type;
                    paymentMethod.AccountId = account.Id;
                    paymentMethod.IsDeleted = websocketPaymentMethod.IsDeleted;
                }
            }

            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Upserts one favourite product. The incoming Id serves both as the favourite's ArticulId
        /// and as the ArticulId of the product it points to.
        /// </summary>
        public async Task<Result> HandleFavouriteProduct(WebsocketFavouriteProduct websocketFavouriteProduct)
        {
            var fp = await _dbContext.FavoriteProducts.FirstOrDefaultAsync(t => t.ArticulId == websocketFavouriteProduct.Id);

            // A deletion for a favourite that is not stored is a no-op and succeeds without a
            // save.
            if (fp == null && websocketFavouriteProduct.IsDeleted)
            {
                return Result.Success;
            }
            
            var product =
                await _dbContext.Products.FirstOrDefaultAsync(t => t.ArticulId == websocketFavouriteProduct.Id);

            // The product must exist, so the call fails even for a deletion of a stored favourite
            // whose product is not synchronized.
            if (product == null)
            {
                return Result.CreateFail($"Product with id {websocketFavouriteProduct.Id} not found");
            }

            if (fp == null)
            {
                fp = new FavoriteProduct();
            }

            fp.ArticulId = websocketFavouriteProduct.Id;
            fp.ProductId = product.Id;
            fp.Priority = websocketFavouriteProduct.Priority;
            fp.IsDeleted = websocketFavouriteProduct.IsDeleted;
            
            // Id 0 marks a favourite created just above that is not yet tracked; found favourites
            // are already tracked.
            if (fp.Id == 0)
            {
                _dbContext.Add(fp);
            }

            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Batch form of HandleFavouriteProduct with the same rules per item, but with a single
        /// save after the loop.
        /// </summary>
        public async Task<Result> HandleFavouriteProducts(IEnumerable<WebsocketFavouriteProduct> websocketFavouriteProducts)
        {
            foreach (var item in websocketFavouriteProducts)
            {
                var fp = await _dbContext.FavoriteProducts.FirstOrDefaultAsync(t => t.ArticulId == item.Id);

                if (fp == null && item.IsDeleted)
                {
                    continue;
                }
            
                var product =
                    await _dbContext.Products.FirstOrDefaultAsync(t => t.ArticulId == item.Id);

                if (product == null)
                {
                    // A missing product ends the batch before the save, so favourites processed
                    // earlier in the loop are left staged and not saved.
                    return Result.CreateFail($"Product with id {item.Id} not found");
                }

                if (fp == null)
                {
                    fp = new FavoriteProduct();
                }

                fp.ArticulId = item.Id;
                fp.ProductId = product.Id;
                fp.Priority = item.Priority;
                fp.IsDeleted = item.IsDeleted;
            
                if (fp.Id == 0)
                {
                    _dbContext.Add(fp);
                }
            }
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }
        /// <summary>
        /// Upserts cancel reasons by SyncId and creates any account they reference that is not
        /// stored yet; everything is saved once at the end.
        /// </summary>
        public async Task<Result> HandleCancelReasons(IEnumerable<WsCancelReason> wsCancelReasons)
        {
            // Reasons and accounts are loaded into memory once, so the loop matches in lists and
            // does not query per item.
            var allReasons = await _dbContext.CancelReasons.ToListAsync();
            var allAccounts = await _dbContext.Accounts.ToListAsync();

            foreach (var wsCancelReason in wsCancelReasons)
            {
                var cancelReason = allReasons.FirstOrDefault(t => t.SyncId == wsCancelReason.SyncId);
                var account = allAccounts.FirstOrDefault(t => t.ArticulId == wsCancelReason.Account.Id);

                // Unlike the other handlers, a missing referenced account is created here from the
                // reason's embedded account and not treated as a failure.
                if (account == null)
                {
                    account = new Account()
                    {
                        ArticulId = wsCancelReason.Account.Id,
                        Title = wsCancelReason.Account.Title,
                        Type = wsCancelReason.Account.Type
                    };
                    _dbContext.Accounts.Add(account);
                    // Adding the new account to the in-memory list lets later reasons that point
                    // to the same account ArticulId reuse it instead of creating a second one.
                    allAccounts.Add(account);
                }
                
                if (cancelReason == null)
                {
                    cancelReason = new CancelReason();
                }

                cancelReason.SyncId = wsCancelReason.SyncId;
                cancelReason.Title = wsCancelReason.Title;
                cancelReason.ShouldWriteOffStock = wsCancelReason.ShouldWriteOffStock;
                cancelReason.RequiresComment = wsCancelReason.RequiresComment;
                cancelReason.IsDeleted = wsCancelReason.IsDeleted;
                cancelReason.IsActive = wsCancelReason.IsActive;
                // The account is linked through the navigation property, so a new account that has
                // no key yet is still connected correctly when both are inserted in the final
                // save.
                cancelReason.Account = account;

                // Id 0 marks a reason created above; reasons found in the preloaded list are
                // already tracked by the context.
                if (cancelReason.Id == 0)
                {
                    _dbContext.CancelReasons.Add(cancelReason);
                }
            }
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }
    }
}
