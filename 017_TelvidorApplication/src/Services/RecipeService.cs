/*
 * Creates and updates recipes for either a product or an ingredient and records timed snapshots of
 * their composition. The price calculators then recompute cost once the changes are saved.
 * CreateRecipe and UpdateRecipe change tracked entities, add a snapshot through
 * CreateRecipeSnapShoot and call SaveChangesAsync once, so the recipe and its snapshot are written
 * together. An ingredient recipe is refused if it would include itself, directly or through nested
 * recipes (checked by HasCycleAsync). GetRecipes reads product recipes and expands components that
 * have their own recipe into leaf items, also returning every nested recipe it visited.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Price;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IEntityRecipe = TelviDor.Domain.Entities.Common.IEntityRecipe;

namespace Telvidor.Application.Services
{
    public class RecipeService : IRecipeService
    {
        /// <summary>
        /// All three are supplied by the constructor. The database context is shared by every
        /// method, so anything one method adds or changes stays pending until a later
        /// SaveChangesAsync.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly IProductPriceCalculator _productPriceCalculator;
        private readonly IIngredientPriceCalculator _ingredientPriceCalculator;

        public RecipeService(
            TelviDorDbContext dbContext,
            IProductPriceCalculator productPriceCalculator,
            IIngredientPriceCalculator ingredientPriceCalculator)
        {
            _dbContext = dbContext;
            _productPriceCalculator = productPriceCalculator;
            _ingredientPriceCalculator = ingredientPriceCalculator;
        }

        /// <summary>
        /// Создать рецепт
        /// </summary>
        public async Task<Result<Recipe>> CreateRecipe(IRecipe recipeEntity)
        {
            // AnyRecipe also runs Validate, so an entity with neither id, or with both ids
            // positive, throws here before anything else.
            if (await AnyRecipe(recipeEntity))
                return Result<Recipe>.CreateFail("Уже имеется рецепт");

            // Only an ingredient recipe can be part of another recipe, so the cycle check is
            // skipped for product recipes.
            if (recipeEntity.IngredientId != null)
            {
                var componentIds = recipeEntity.RecipeItems.Select(t => t.IngredientId).ToList();
                // проверка циклической зависимости
                if (await HasCycleAsync(recipeEntity.IngredientId.Value, componentIds, new HashSet<int>()))
                    return Result<Recipe>.CreateFail("Обнаружена циклическая зависимость рецепта");
            }

            // Items keep their incoming Id. For a new recipe these are expected to be 0 so the
            // database assigns keys.
            var recipe = new Recipe
            {
                Created = DateTime.Now,
                ProductId = recipeEntity.ProductId,
                IngredientId = recipeEntity.IngredientId,
                RecipeItems = recipeEntity.RecipeItems.Select(x => Map(x)).ToList(),
                PortionYield = recipeEntity.PortionYield,
                WriteOffMethod = recipeEntity.WriteOffMethod
            };
            // The snapshot is only added to the context here. The single SaveChangesAsync below
            // stores it together with the recipe.
            await CreateRecipeSnapShoot(recipeEntity);

            _dbContext.Add(recipe);
            await _dbContext.SaveChangesAsync();
            // Recalculation runs after saving so the calculators see the stored recipe. When
            // ProductId is null, Validate has already guaranteed that IngredientId has a value.
            if (recipe.ProductId != null)
            {
                await _productPriceCalculator.RecalculateProductSelfPrice(recipeEntity);
            }
            else
            {
                await _ingredientPriceCalculator.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(new int[] { recipeEntity.IngredientId.Value });
                await _ingredientPriceCalculator.CalculateSemiProductAverageSelfPriceWhenRecipeCreatedOrUpdated(recipeEntity);
            }
            return Result<Recipe>.CreateSuccess(recipe);
        }

        /// <summary>
        /// Обновить рецепт
        /// </summary>
        public async Task<Result> UpdateRecipe(IRecipe recipe)
        {
            // The returned recipe includes its items, so the collection edits below are tracked by
            // the context.
            var existingRecipe = await GetRecipe(recipe);
            if (existingRecipe == null)
            {
                await CreateRecipe(recipe);
                return Result.Success;
            }

            // These two fields are written even when nothing else changes. They are saved, but on
            // their own they do not set anyChanges.
            existingRecipe.PortionYield = recipe.PortionYield;
            existingRecipe.WriteOffMethod = recipe.WriteOffMethod;

            bool anyChanges = false; // для пересчёта себеса

            // Collects the ids of existing items that arrived in the request, so the loop after
            // this one can remove the existing items that did not arrive.
            var handled = new HashSet<int>();
            foreach (var item in recipe.RecipeItems)
            {
                var itemDomain = Map(item);
                // Id 0 marks a new item. It is added to the collection and gets its key on save.
                if (item.Id == 0)
                {
                    anyChanges = true;
                    existingRecipe.RecipeItems.Add(itemDomain);
                }
                else
                {
                    // A non-zero id must match an item of this recipe. An id from another recipe
                    // or an unknown id throws instead of being inserted.
                    var itemExisting = existingRecipe.RecipeItems.FirstOrDefault(t => t.Id == item.Id);
                    if (itemExisting == null)
                        throw new ArgumentException($"Recipe item with id {item.Id} not found");
                    handled.Add(item.Id);

                    // Only these six measures are compared and copied; any other field of an
                    // existing item is left as stored.
                    if (itemExisting.QuantityInPackaging != itemDomain.QuantityInPackaging ||
                        itemExisting.HotPreparationLoss != itemDomain.HotPreparationLoss ||
                        itemExisting.ColdPreparationLoss != itemDomain.ColdPreparationLoss ||
                        itemExisting.Gross != itemDomain.Gross ||
                        itemExisting.Net != itemDomain.Net ||
                        itemExisting.Yield != itemDomain.Yield)
                    {
                        itemExisting.QuantityInPackaging = itemDomain.QuantityInPackaging;
                        itemExisting.HotPreparationLoss = itemDomain.HotPreparationLoss;
                        itemExisting.ColdPreparationLoss = itemDomain.ColdPreparationLoss;
                        itemExisting.Yield = itemDomain.Yield;
                        itemExisting.Net = itemDomain.Net;
                        itemExisting.Gross = itemDomain.Gross;
                        anyChanges = true;
                    }
                }
            }

            // удалить элементы, не пришедшие с фронтенда
            foreach (var deletedItem in existingRecipe.RecipeItems.Where(i => i.Id != 0).ToList())
            {
                // New items were added with Id 0 and are excluded by the filter above, so only
                // stored items missing from the request are removed. Example: stored ids {4, 5, 6}
                // and a request containing 4 and 6 removes item 5.
                if (!handled.Contains(deletedItem.Id))
                {
                    existingRecipe.RecipeItems.Remove(deletedItem);
                    anyChanges = true;
                }
            }

            // Carries the stored creation time onto the incoming model before it is passed to the
            // snapshot and to the calculators.
            recipe.CreatedAt = existingRecipe.Created;
            RecipeSnapshoot recipeSnapshoot = null;
            if (anyChanges)
            {
                // A snapshot is taken only when an item was added, changed or removed. Changing
                // PortionYield or WriteOffMethod alone creates no snapshot and no recalculation.
                recipeSnapshoot = await CreateRecipeSnapShoot(recipe);
            }
            // The check runs after the edits but before saving. The component list comes from the
            // request, which now matches the edited recipe.
            if (recipe.IngredientId != null)
            {
                var componentIds = recipe.RecipeItems.Select(t => t.IngredientId).ToList();
                // проверка циклической зависимости
                var hasCycle = await HasCycleAsync(recipe.IngredientId.Value, componentIds, new HashSet<int>());
                if (hasCycle)
                {
                    // Clearing the tracker drops every pending edit, including the snapshot just
                    // added, so nothing from this call is saved.
                    _dbContext.ChangeTracker.Clear();
                    return Result.CreateFail(Constants.UnableSaveRecipe_CycleDetected, "Обнаружена циклическая зависимость рецепта");
                }
            }
            await _dbContext.SaveChangesAsync();
            // Both conditions are true together, because the snapshot is created exactly when
            // anyChanges is set.
            if (anyChanges && recipeSnapshoot != null)
            {
                if (recipe.ProductId != null)
                {
                    await _productPriceCalculator.RecalculateProductSelfPrice(recipe);
                }
                else
                {
                    await _ingredientPriceCalculator.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(new int[] { recipe.IngredientId.Value });
                    await _ingredientPriceCalculator.CalculateSemiProductAverageSelfPriceWhenRecipeCreatedOrUpdated(recipe);
                }
            }
            return Result.Success;
        }

        public async Task<RecipeSnapshoot> CreateRecipeSnapShoot(IRecipe recipe)
        {
            // The same timestamp closes the open snapshot and opens the new one, so the periods
            // meet with no gap or overlap.
            var toDate = DateTime.Now;
            // The open snapshot is the one whose ToDate is null. If there is none, as for a first
            // recipe, only the new snapshot is added.
            var existingSnapshoot = await GetRecipeSnapshoot(recipe, x => x.ToDate == null);
            if (existingSnapshoot != null)
            {
                existingSnapshoot.ToDate = toDate;
            }

            // Items with QuantityInPackaging of zero or less are left out of the snapshot, while
            // the recipe itself keeps them.
            var snapshoot = new RecipeSnapshoot
            {
                FromDate = toDate,
                ProductId = recipe.ProductId,
                IngredientId = recipe.IngredientId,
                PortionYield = recipe.PortionYield,
                RecipeItemSnapshoots = recipe.RecipeItems.Where(x => x.QuantityInPackaging > 0).Select(x => new RecipeItemSnapshoot
                {
                    QuantityInPackaging = x.QuantityInPackaging,
                    IngredientId = x.IngredientId,
                    ColdPreparationLoss = x.ColdPreparationLoss,
                    HotPreparationLoss = x.HotPreparationLoss
                }).ToList()
            };

            // The snapshot is added but not saved. The caller's SaveChangesAsync stores it, and
            // clearing the change tracker discards it.
            _dbContext.RecipeSnapshoots.Add(snapshoot);
            return snapshoot;
        }

        /// <summary>
        /// Copies the request item field by field, including Id and RecipeId, so UpdateRecipe can
        /// compare it with the stored item.
        /// </summary>
        private RecipeItem Map(IRecipeItem recipeItem)
        {
            return new RecipeItem()
            {
                QuantityInPackaging = recipeItem.QuantityInPackaging,
                Id = recipeItem.Id,
                IngredientId = recipeItem.IngredientId,
                HotPreparationLoss = recipeItem.HotPreparationLoss,
                ColdPreparationLoss = recipeItem.ColdPreparationLoss,
                RecipeId = recipeItem.RecipeId,
                Yield = recipeItem.Yield,
                Gross = recipeItem.Gross,
                Net = recipeItem.Net
            };
        }

        /// <summary>
        /// Проверка существования рецепта
        /// </summary>
        public Task<bool> AnyRecipe(IEntityRecipe entityRecipe)
        {
            Validate(entityRecipe);

            // IngredientId takes priority. Validate has already ruled out both ids being positive,
            // so at most one of them usually identifies the recipe.
            if (entityRecipe.IngredientId != null)
                return _dbContext.Recipes.AnyAsync(t => t.IngredientId == entityRecipe.IngredientId);
            return _dbContext.Recipes.AnyAsync(t => t.ProductId == entityRecipe.ProductId);
        }

        /// <summary>
        /// Получение рецепта по сущности имеющей рецепт
        /// </summary>
        public Task<Recipe> GetRecipe(IEntityRecipe entityRecipe, System.Linq.Expressions.Expression<Func<Recipe, bool>> predicate = null)
        {
            // The optional predicate narrows the recipe set before the match on ingredient or
            // product. FirstOrDefaultAsync returns null when no recipe matches.
            Validate(entityRecipe);
            var query = _dbContext.Recipes
                .WhereIf(predicate != null, predicate);

            if (entityRecipe.IngredientId != null)
                return query.Include(t => t.RecipeItems).FirstOrDefaultAsync(t => t.IngredientId == entityRecipe.IngredientId);
            return query.Include(t => t.RecipeItems).FirstOrDefaultAsync(t => t.ProductId == entityRecipe.ProductId);
        }

        public Task<RecipeSnapshoot> GetRecipeSnapshoot(IEntityRecipe entityRecipe, System.Linq.Expressions.Expression<Func<RecipeSnapshoot, bool>> predicate = null)
        {
            // Without a predicate, the query returns whichever snapshot of the entity it finds
            // first, because there is no ordering. CreateRecipeSnapShoot passes ToDate == null to
            // get the open one.
            Validate(entityRecipe);
            var query = _dbContext.RecipeSnapshoots
                .WhereIf(predicate != null, predicate);

            if (entityRecipe.IngredientId != null)
                return query.FirstOrDefaultAsync(t => t.IngredientId == entityRecipe.IngredientId);
            return query.FirstOrDefaultAsync(t => t.ProductId == entityRecipe.ProductId);
        }

        private void Validate(IEntityRecipe entityRecipe)
        {
            // Example: IngredientId null and ProductId null throws ArgumentNullException.
            if (entityRecipe.IngredientId == null && entityRecipe.ProductId == null)
                throw new ArgumentNullException($"{entityRecipe.IngredientId} and {entityRecipe.ProductId} are empty");
            // A comparison with a null id is false, so a null id never trips this check. Example:
            // IngredientId 0 with ProductId 7 passes, while 3 with 7 throws.
            if (entityRecipe.IngredientId > 0 && entityRecipe.ProductId > 0)
                throw new ArgumentException($"both {entityRecipe.IngredientId} and {entityRecipe.ProductId} have value");
        }

        /// <summary>
        /// Получить рецепты
        /// </summary>
        /// <param name="replaceSemiProductsWithOwnRecipe">Если true - то необходимо заменить позиции типа полуфабрикат на его рецепт</param>
        public async Task<IEnumerable<RecipeEntity>> GetRecipes(
            System.Linq.Expressions.Expression<Func<Recipe, bool>> where, 
            bool replaceSemiProductsWithOwnRecipe)
        {
            // The projection reads ProductId.Value and sets IsProduct, so the filter should select
            // product recipes. Here Gross is filled from QuantityInPackaging, while nested recipes
            // use the stored Gross. GrossUnitType multiplies quantity by weight per unit, for
            // example 3 units at 0.5 kg gives 1.5.
            var result = await _dbContext.Recipes
                .Where(where)
                .Select(t => new RecipeEntity
                {
                    Id = t.Id,

                    EntityName = t.Product.Title,
                    EntityId = t.ProductId.Value,

                    PortionYield = t.PortionYield,

                    IsProduct = true,
                    WriteOffMethod = t.WriteOffMethod,

                    Items = t.RecipeItems.Select(r => new RecipeItemEntity
                    {
                        Title = r.Ingredient.Title,
                        Gross = r.QuantityInPackaging,
                        GrossUnitType = r.QuantityInPackaging * r.Ingredient.WeightPerUnitKg,
                        Id = r.Id,
                        Net = r.Net,
                        Yield = r.Yield,
                        UnitType = r.Ingredient.UnitType.Title,
                        HasOwnRecipe = r.Ingredient.IngredientType != IngredientType.Goods && r.Ingredient.Recipe != null,
                        IngredientId = r.IngredientId,

                    })
                })
                .ToListAsync();

            // Nested recipes found while expanding are collected here even when
            // replaceSemiProductsWithOwnRecipe is false. The expansion queries run in either case.
            var localSemiProductsRecipes = new List<RecipeEntity>();
            foreach (var item in result)
            {
                // The flag only decides whether a product shows its expanded leaf items or keeps
                // the original items with HasOwnRecipe set.
                var transformedRecipeItems = await HandleRecipes(item.Items, localSemiProductsRecipes);

                if (replaceSemiProductsWithOwnRecipe)
                    item.Items = transformedRecipeItems;
            }

            // Product recipes come first, followed by the nested recipes in the order they were
            // visited. A semi-product used in several products appears once per use.
            return result.Concat(localSemiProductsRecipes);
        }

        /// <summary>
        /// Keeps the order of the items. Leaf items pass through unchanged, and each item with its
        /// own recipe is replaced by that recipe's leaves in place.
        /// </summary>
        private async Task<List<RecipeItemEntity>> HandleRecipes(IEnumerable<RecipeItemEntity> recipeItems, List<RecipeEntity> semiProductsRecipes)
        {
            var transformedRecipeItems = new List<RecipeItemEntity>();
            foreach (var recipeItemEntity in recipeItems)
            {
                // HasOwnRecipe is true only for a non-Goods ingredient that has a recipe.
                if (recipeItemEntity.HasOwnRecipe)
                {
                    await GetRecipeItems(recipeItemEntity, transformedRecipeItems, semiProductsRecipes);
                }
                else
                {
                    transformedRecipeItems.Add(recipeItemEntity);
                }
            }

            return transformedRecipeItems;
        }

        /// <summary>
        /// Expands depth-first. Example: an item A whose recipe is [B, C], where C's recipe is [D],
        /// appends B then D to transformedRecipeItems and adds A's and C's recipes to
        /// semiProductsRecipes. Leaves keep the values from their own nested recipe.
        /// </summary>
        private async Task GetRecipeItems(RecipeItemEntity recipeItemEntity,
            List<RecipeItemEntity> transformedRecipeItems, List<RecipeEntity> semiProductsRecipes)
        {
            if (recipeItemEntity.HasOwnRecipe)
            {
                // Loads the semi-product's recipe with the same item projection as GetRecipes,
                // except that Gross is read from the stored Gross.
                var result = await _dbContext.Recipes
                    .Where(r => r.IngredientId.HasValue && r.IngredientId == recipeItemEntity.IngredientId)
                    .Select(t => new RecipeEntity
                    {
                        Id = t.Id,
                        EntityName = t.Ingredient.Title,
                        EntityId = t.IngredientId.Value,
                        PortionYield = t.PortionYield,

                        WriteOffMethod = t.WriteOffMethod,

                        Items = t.RecipeItems
                            .Select(r => new RecipeItemEntity
                            {
                                Title = r.Ingredient.Title,
                                Gross = r.Gross,
                                GrossUnitType = r.QuantityInPackaging * r.Ingredient.WeightPerUnitKg,
                                Id = r.Id,
                                Net = r.Net,
                                Yield = r.Yield,
                                UnitType = r.Ingredient.UnitType.Title,
                                HasOwnRecipe = r.Ingredient.IngredientType != IngredientType.Goods && r.Ingredient.Recipe != null,
                                IngredientId = r.IngredientId,

                            })
                    })
                    .FirstOrDefaultAsync();

                // The nested recipe is recorded before its items are expanded, so a parent always
                // comes before its children in the list.
                semiProductsRecipes.Add(result);

                foreach (var item in result.Items)
                {
                    if (item.HasOwnRecipe)
                    {
                        await GetRecipeItems(item, transformedRecipeItems, semiProductsRecipes);
                    }
                    else
                    {
                        transformedRecipeItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Searches the ingredient graph depth-first for targetIngredientId. The visited set is
        /// shared by all branches, so each component's recipe is loaded at most once per check.
        /// Example: target 10 with components [3, 5], where 3 contains 7 and 7 contains 10, returns
        /// true while expanding 7.
        /// </summary>
        private async Task<bool> HasCycleAsync(int targetIngredientId, IEnumerable<int> componentIngredientIds, HashSet<int> visited)
        {
            foreach (var componentId in componentIngredientIds)
            {
                // A match is checked before visited, so the target is detected even when it
                // appears again in another branch.
                if (componentId == targetIngredientId)
                    return true;

                if (visited.Contains(componentId))
                    continue;

                visited.Add(componentId);

                // Goods ingredients are treated as leaves. Items whose ingredient is deleted are
                // ignored, so they cannot create a cycle.
                var nestedRecipe = await _dbContext.Recipes
                    .Where(t => t.IngredientId == componentId)
                    .Where(t => t.Ingredient.IngredientType != IngredientType.Goods)
                    .Select(t => new
                    {
                        IngredientId = t.IngredientId,
                        Items = t.RecipeItems
                            .Where(item => !item.Ingredient.IsDeleted)
                            .Select(item => item.IngredientId)
                    })
                    .FirstOrDefaultAsync(r => r.IngredientId == componentId);

                // A component with no recipe, or with a Goods ingredient, ends that branch. The
                // loop then moves on to the next component.
                if (nestedRecipe != null)
                {
                    var nestedIds = nestedRecipe.Items.ToList();
                    if (await HasCycleAsync(targetIngredientId, nestedIds, visited))
                        return true;
                }
            }

            return false;
        }
    }
}
