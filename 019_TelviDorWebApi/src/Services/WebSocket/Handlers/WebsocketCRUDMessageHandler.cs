/*
 * Applies create, update and delete messages from the call centre to the local database for
 * products, categories, ingredients and recipes, then hands each changed entity, mapped, to
 * ISynchronizationModelCreator. CRUD is the single entry point. It takes a process-wide lock,
 * picks one of four inner handlers from the message's Action string, and logs and swallows any
 * exception. Each inner handler opens its own DI scope to get a fresh TelviDorDbContext and sync
 * creator, matches incoming records to stored rows by ArticulId, which holds the call-centre id,
 * and links rows by their local Id. Products and categories are soft-deleted through IsDeleted,
 * while ingredients and recipes are removed outright.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Models.Options;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using ProductCategory = TelviDor.Domain.Entities.ProductCategory;
using Product = TelviDor.Domain.Entities.Product;
using Recipe = TelviDor.Domain.Entities.Recipe;
using RecipeItem = TelviDor.Domain.Entities.RecipeItem;
using Ingredient = TelviDor.Domain.Entities.Ingredient;

namespace TelviDor.WebApi.Services.WebSocket.Handlers
{
    public class WebsocketCRUDMessageHandler : IWebsocketCRUDMessageHandler
    {


        /// <summary>
        /// Used once per message to create a scope, so each message gets its own DbContext rather
        /// than one held for the handler's lifetime.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<WebsocketCRUDMessageHandler> _logger;
        /// <summary>
        /// Static, with a count of one, so only one message is processed at a time across every
        /// instance of this handler in the process. Later callers wait in WaitAsync until the
        /// running one releases the lock in the finally block.
        /// </summary>
        private static SemaphoreSlim _semaphoreSlim;
        /// <summary>
        /// Flags that decide which product fields an update may overwrite; only the product update
        /// path reads them.
        /// </summary>
        public WebsocketSyncOption Option { get; }
        static WebsocketCRUDMessageHandler()
        {
            _semaphoreSlim = new SemaphoreSlim(1);
        }
        public WebsocketCRUDMessageHandler(IServiceScopeFactory serviceScopeFactory,
            ILogger<WebsocketCRUDMessageHandler> logger, IOptions<WebsocketSyncOption> options)
        {
            _serviceScopeFactory = serviceScopeFactory;
            // Falls back to a default-constructed option object when the bound value is null, so
            // Option is never null.
            Option = options.Value ?? new WebsocketSyncOption();
            _logger = logger;
        }

        /// <summary>
        /// Handles one call-centre message. The inner handlers use only the first element of the
        /// message's Product, Category, Ingredient or Recipe list.
        /// </summary>
        public async Task CRUD(RootFromCallCenterModel root)
        {
            try
            {

                // The wait sits inside the try, so the finally block releases the lock on every
                // path after it, including the early returns below.
                await _semaphoreSlim.WaitAsync();
                // Routing matches substrings in the action name, and order matters. Any action
                // containing "recipe" goes to the recipe handler before the "category" check.
                // Ingredient actions go to the ingredient handler, and every other action goes to
                // the product handler.
                if (root.Action.Contains("recipe"))
                {
                    await CRUDRecipeInner(root);
                    return;
                }
                else if (root.Action.Contains("category"))
                {
                    await CRUDCategoryInner(root);
                    return;
                }
                else if (root.Action == CallCenterConstants.CreateIngredientAction
                    || root.Action == CallCenterConstants.UpdateIngredientAction
                    || root.Action == CallCenterConstants.DeleteIngredientAction)
                {
                    await CRUDIngredientInner(root);
                    return;
                }
                else
                {
                    await CRUDProductInner(root);
                    return;
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged by message only and not rethrown, so the caller sees a
                // completed task either way. This covers the duplicate ArgumentExceptions and the
                // missing-category error from FindCategory.
                _logger.LogError("Error while CRUD Category or Product {0}", exp.Message);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Handles the product actions. Each if block compares Action to one constant, so an action
        /// that matches none of them does nothing.
        /// </summary>
        private async Task CRUDProductInner(RootFromCallCenterModel root)
        {
            // The scope and the context taken from it end with this block, so nothing tracked here
            // carries over to the next message.
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var synchronizationModelCreator = scope.ServiceProvider.GetRequiredService<ISynchronizationModelCreator>();
                using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
                // Null when the Product list is missing or empty; the create and update paths then
                // throw on product.Id, and CRUD logs the error.
                var product = root.Product?.FirstOrDefault();
                if (root.Action == CallCenterConstants.CreateProductAction)
                {
                    // A create for an id that is already stored is rejected by exception rather
                    // than turned into an update.
                    var exitedProduct = await db.Products.AsNoTracking().Include(x => x.ProductComboItems).FirstOrDefaultAsync(x => x.ArticulId == product.Id);
                    if (exitedProduct != null)
                        throw new ArgumentException("Product already exist");
                    // FindCategory maps the call-centre category id to the stored row, and its
                    // local Id is written back into product.CategoryId because CreateProduct
                    // copies that field into ProductCategoryId. For example, call-centre category
                    // 15 stored as local row 3 gives the new product ProductCategoryId 3.
                    var cat = await FindCategory(db, product.CategoryId);
                    product.CategoryId = cat.Id;
                    var createdProduct = await CreateProduct(db, product);
                    await synchronizationModelCreator.CreateModelAsPost(createdProduct.Map(), 82);
                }
                // Update works as an upsert: a product not yet stored is created from the message
                // instead.
                if (root.Action == CallCenterConstants.UpdateProductAction)
                {
                    var cat = await FindCategory(db, product.CategoryId);
                    product.CategoryId = cat.Id;
                    var existed = await db.Products.AsNoTracking().Include(x => x.ProductComboItems).FirstOrDefaultAsync(x => x.ArticulId == product.Id);
                    if (existed == null)
                    {
                        // CreateProduct saves on its own, and this branch then skips the field
                        // merge below.
                        existed = await CreateProduct(db, product);
                        await synchronizationModelCreator.CreateModelAsPost(existed.Map(), 92);
                    }
                    else
                    {
                        // Icps and BarCode keep their stored values when the message sends blank
                        // ones, while IsCombo and PackageCode are always taken from the message.
                        if (!string.IsNullOrWhiteSpace(product.Icps))
                            existed.Icps = product.Icps;
                        if (!string.IsNullOrWhiteSpace(product.BarCode))
                            existed.BarCode = product.BarCode;
                        existed.IsCombo = product.IsCombo;
                        existed.PackageCode = product.PackageCode;
                        // Category, price and title change only when the matching
                        // WebsocketSyncOption flag is set.
                        if (Option.UpdateCategory)
                            existed.ProductCategoryId = cat.Id;
                        if (Option.UpdatePrice)
                            existed.Price = (decimal)product.Price;
                        if (Option.UpdateTitle)
                            existed.Title = product.Title;

                        // Uses the IsCombo just copied from the message, so the stored combo items
                        // loaded by the Include are removed only when the product is still a
                        // combo. The message's items are then added fresh rather than merged.
                        if (existed.IsCombo)
                        {
                            db.ProductComboItems.RemoveRange(existed.ProductComboItems);
                        }
                        if (product.CallCenterProductComboItems != null)
                        {
                            foreach (var item in product.CallCenterProductComboItems)
                            {
                                // Both ends of each combo item are resolved from call-centre ids
                                // to local Ids; if either lookup returns null, .Id throws.
                                var parentProduct = await db.Products.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == item.ComboId);
                                var comboItemProduct = await db.Products.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == item.ProductId);
                                db.ProductComboItems.Add(new ProductComboItem() { ComboItemId = comboItemProduct.Id, ProductId = parentProduct.Id, Count = (decimal)item.Count });
                            }
                        }

                        // existed was loaded untracked, so Update attaches it as modified. The
                        // single save then also writes the combo item removals and additions.
                        db.Products.Update(existed);
                        await db.SaveChangesAsync();
                        await synchronizationModelCreator.CreateModelAsPost(existed.Map(), 142);
                    }

                }
                // DeletedIdOrIds must render as a plain integer; anything else fails TryParse and
                // the message is ignored.
                if (root.Action == CallCenterConstants.DeleteProductAction)
                {
                    if (int.TryParse(root.DeletedIdOrIds?.ToString(), out int id))
                    {
                        var existed = await db.Products.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == id);
                        if (existed == null)
                            return;
                        // Flagging only IsDeleted as modified on the untracked row makes EF Core
                        // track it and update that one column, leaving the rest of the row as
                        // stored.
                        existed.IsDeleted = true;
                        db.Entry(existed).Property(x => x.IsDeleted).IsModified = true;
                        await db.SaveChangesAsync();
                        await synchronizationModelCreator.CreateModelAsPost(existed.Map(), 155);
                    }
                }
                // The payload is a JSON array of call-centre ids such as [4, 7]. Ids with no
                // stored product are skipped, and all soft deletes are saved together after the
                // loop, so the sync creator is called for each product before that save.
                if (root.Action == CallCenterConstants.BulkDeleteProductAction)
                {
                    var ids = JsonConvert.DeserializeObject<IEnumerable<int>>(root.DeletedIdOrIds?.ToString());
                    foreach (var id in ids)
                    {
                        var x = await db.Products.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == id);
                        if (x is null)
                            continue;
                        x.IsDeleted = true;
                        db.Entry(x).Property(x => x.IsDeleted).IsModified = true;
                        await synchronizationModelCreator.CreateModelAsPost(x.Map(), 167);
                    }
                    await db.SaveChangesAsync();
                    return;
                }
            }
        }

        /// <summary>
        /// Handles category actions. When the message names a parent, it is resolved from its
        /// call-centre id before any action runs.
        /// </summary>
        private async Task CRUDCategoryInner(RootFromCallCenterModel root)
        {
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var synchronizationModelCreator = scope.ServiceProvider.GetRequiredService<ISynchronizationModelCreator>();
                using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
                var category = root.Category?.FirstOrDefault();
                ProductCategory parenetCategory = null;
                // A null, zero or negative ParentId means no parent. A positive id with no stored
                // match also leaves the parent null, so the category is saved without one.
                if (category?.ParentId is not null && category?.ParentId > 0)
                {
                    parenetCategory = await db.ProductCategories.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == category.ParentId);
                }
                if (root.Action == CallCenterConstants.CreateCategoryAction)
                {
                    //create
                    var exitedCategory = await db.ProductCategories.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == category.Id);
                    // Unlike products and ingredients, a duplicate category create is ignored
                    // silently, with no exception and no sync call.
                    if (exitedCategory is null)
                    {
                        // New categories start with InSale set to true and point at their parent
                        // by its local Id.
                        var productCategory = new ProductCategory()
                        {
                            ArticulId = category.Id,
                            Title = category.Title,
                            ParentCategoryId = parenetCategory?.Id,
                            InSale = true
                        };
                        db.ProductCategories.Add(productCategory);
                        await db.SaveChangesAsync();
                        await synchronizationModelCreator.CreateModelAsPost(productCategory.Map(), 204);
                        exitedCategory = null;
                    }
                }

                // Parent and title are both replaced from the message, so an update without a
                // parent moves the category to the top level.
                if (root.Action == CallCenterConstants.UpdateCategoryAction)
                {
                    var exitedCategory = await db.ProductCategories.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == category.Id);
                    exitedCategory.ParentCategoryId = parenetCategory?.Id;
                    exitedCategory.Title = category.Title;
                    db.ProductCategories.Update(exitedCategory);
                    await db.SaveChangesAsync();
                    await synchronizationModelCreator.CreateModelAsPost(exitedCategory.Map(), 216);
                    exitedCategory = null;
                }
                // Soft-deletes every product whose ProductCategoryId is the category's local Id,
                // then the category itself, all in one save. Each product goes to the sync creator
                // before that save.
                if (root.Action == CallCenterConstants.DeleteCategoryAction)
                {
                    if (int.TryParse(root.DeletedIdOrIds?.ToString(), out int id))
                    {
                        var cat = await db.ProductCategories.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == id);
                        // An unknown category id ends the action with nothing written.
                        if (cat is null)
                            return;

                        var products = await db.Products.Where(x => x.ProductCategoryId == cat.Id).AsNoTracking().ToListAsync();
                        foreach (var item in products)
                        {
                            item.IsDeleted = true;
                            db.Entry(item).Property(x => x.IsDeleted).IsModified = true;
                            await synchronizationModelCreator.CreateModelAsPost(item.Map(), 230);
                        }
                        cat.IsDeleted = true;
                        db.Entry(cat).Property(x => x.IsDeleted).IsModified = true;
                        await db.SaveChangesAsync();
                        await synchronizationModelCreator.CreateModelAsPost(cat.Map(), 235);

                    }
                }
                // Works like the single delete for each id in the JSON array, but saves each
                // category on its own. Categories handled before an id that throws therefore stay
                // deleted.
                if (root.Action == CallCenterConstants.BulkDeleteCategoryAction)
                {
                    var ids = JsonConvert.DeserializeObject<IEnumerable<int>>(root.DeletedIdOrIds?.ToString());
                    foreach (var id in ids)
                    {
                        var cat = await db.ProductCategories.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == id);
                        if (cat is null)
                            continue;

                        var products = await db.Products.Where(x => x.ProductCategoryId == cat.Id).AsNoTracking().ToListAsync();
                        foreach (var item in products)
                        {
                            item.IsDeleted = true;
                            db.Entry(item).Property(x => x.IsDeleted).IsModified = true;
                            await synchronizationModelCreator.CreateModelAsPost(item.Map(), 251);
                        }
                        cat.IsDeleted = true;
                        db.Entry(cat).Property(x => x.IsDeleted).IsModified = true;
                        await db.SaveChangesAsync();
                        await synchronizationModelCreator.CreateModelAsPost(cat.Map(), 257);
                    }

                }
            }
        }

        /// <summary>
        /// Handles the three ingredient actions, which CRUD routes here by exact match.
        /// </summary>
        private async Task CRUDIngredientInner(RootFromCallCenterModel root)
        {
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var synchronizationModelCreator = scope.ServiceProvider.GetRequiredService<ISynchronizationModelCreator>();
                using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    var ingredient = root.Ingredient?.FirstOrDefault();

                    if (root.Action == CallCenterConstants.CreateIngredientAction)
                    {

                        var existedCat = await db.Ingredients.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == ingredient.Id);
                        // A duplicate create throws, and the stored ingredient is left unchanged.
                        if (existedCat is not null)
                            throw new ArgumentException("igredient already exist");
                        var newIngredient = new Ingredient() { ArticulId = ingredient.Id, Title = ingredient.Title };
                        db.Ingredients.Add(newIngredient);
                        await db.SaveChangesAsync();
                        await synchronizationModelCreator.CreateModelAsPost(newIngredient.Map(), 291);
                    }
                    if (root.Action == CallCenterConstants.UpdateIngredientAction)
                    {
                        // Only the title is updated; an unknown id returns without a sync call.
                        var newIngredient = await db.Ingredients.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == ingredient.Id);
                        if (newIngredient == null)
                            return;
                        newIngredient.Title = ingredient.Title;
                        db.Ingredients.Update(newIngredient);
                        await db.SaveChangesAsync();
                        await synchronizationModelCreator.CreateModelAsPost(newIngredient.Map(), 302);
                    }
                    if (root.Action == CallCenterConstants.DeleteIngredientAction)
                    {
                        if (int.TryParse(root.DeletedIdOrIds?.ToString(), out int id))
                        {
                            var newIngredient = await db.Ingredients.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == id);
                            if (newIngredient == null)
                                return;
                            // Ingredients are removed outright rather than soft-deleted, so the
                            // sync creator gets a delete model instead of a post.
                            db.Ingredients.Remove(newIngredient);
                            await db.SaveChangesAsync();
                            await synchronizationModelCreator.CreateModelAsDelete(newIngredient.Map(), 312);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles recipe actions. The recipe's items arrive in the message's own RecipeItems list,
        /// not inside the recipe, so create and update both copy them onto recipe before use.
        /// </summary>
        private async Task CRUDRecipeInner(RootFromCallCenterModel root)
        {
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var synchronizationModelCreator = scope.ServiceProvider.GetRequiredService<ISynchronizationModelCreator>();
                using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    var recipe = root.Recipe?.FirstOrDefault();
                    if (root.Action == CallCenterConstants.CreateRecipeAction)
                    {
                        var exitedrecipe = await db.Recipes.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == recipe.Id);
                        if (exitedrecipe != null)
                            throw new ArgumentException("Recipe already exist");
                        recipe.RecipeItems = root.RecipeItems;
                        // The linked product is resolved from its call-centre id; a product that
                        // is not stored makes product.Id throw.
                        var product = await db.Products.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == recipe.ProductId);
                        // Created is stamped with the server's local time, not UTC.
                        var newRecipe = new Recipe()
                        {
                            ArticulId = recipe.Id,
                            Created = DateTime.Now,
                            ProductId = product.Id,
                            RecipeItems = new List<RecipeItem>()
                        };
                        // Each item's ingredient is resolved to its local Id, with Net taken from
                        // ConsumeCount and Gross from TotalCount. The items go into the recipe's
                        // navigation list, so one save inserts the recipe and its items and fills
                        // in their RecipeId.
                        foreach (var item in recipe.RecipeItems)
                        {
                            var ingrediand = await db.Ingredients.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);
                            newRecipe.RecipeItems.Add(new RecipeItem()
                            {
                                ArticulId = item.Id,
                                Net = (decimal)item.ConsumeCount,
                                IngredientId = ingrediand.Id,
                                Gross = (decimal)item.TotalCount
                            });
                        }
                        db.Recipes.Add(newRecipe);
                        await db.SaveChangesAsync();
                        // The recipe and its items are sent to the sync creator as two separate
                        // calls, recipe first.
                        await synchronizationModelCreator.CreateModelAsPost(newRecipe.Map(), 363);
                        await synchronizationModelCreator.CreateModelAsPost(newRecipe.RecipeItems.Select(r => r.Map()), 364);
                    }
                    if (root.Action == CallCenterConstants.UpdateRecipeAction)
                    {

                        recipe.RecipeItems = root.RecipeItems;
                        // The product lookup runs before the existence check, and an unknown
                        // recipe ends the action without changes or a sync call.
                        var exitedRecipe = await db.Recipes.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == recipe.Id);
                        var product = await db.Products.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == recipe.ProductId);
                        if (exitedRecipe == null)
                            return;
                        exitedRecipe.ProductId = product.Id;
                        db.Recipes.Update(exitedRecipe);
                      
                        // Items are reconciled by ArticulId. Matches are updated and dropped from
                        // allRecipeItems, unmatched incoming items are added, and whatever is left
                        // was absent from the message and gets deleted. For example, stored items
                        // 1, 2 and 3 with incoming 2 and 4 update 2, add 4, and delete 1 and 3.
                        var allRecipeItems = await db.RecipeItems.AsNoTracking().Where(x => x.RecipeId == exitedRecipe.Id).ToListAsync();
                        foreach (var item in recipe.RecipeItems)
                        {
                            var ingrediand = await db.Ingredients.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);
                            var existedItem = allRecipeItems.FirstOrDefault(x => x.ArticulId == item.Id);
                            if (existedItem is null)
                            {
                                existedItem = new RecipeItem()
                                {
                                    ArticulId = item.Id,
                                    Net = (decimal)item.ConsumeCount,
                                    IngredientId = ingrediand.Id,
                                    Gross = (decimal)item.TotalCount,
                                    RecipeId = exitedRecipe.Id
                                };
                                db.RecipeItems.Add(existedItem);
                            }
                            else
                            {
                                existedItem.IngredientId = ingrediand.Id;
                                existedItem.Net = (decimal)item.ConsumeCount;
                                existedItem.Gross = (decimal)item.TotalCount;
                                db.Update(existedItem);
                                allRecipeItems.Remove(existedItem);
                            }
                        }
                        foreach (var item in allRecipeItems)
                        {
                            db.RecipeItems.Remove(item);
                        }
                        await db.SaveChangesAsync();
                        // The recipe is reloaded with its items after the save, so the sync calls
                        // carry the final item set, including new rows with their generated Ids.
                        var newRecipe = await db.Recipes.AsNoTracking().Include(x => x.RecipeItems).FirstOrDefaultAsync(x => x.Id == exitedRecipe.Id);
                        await synchronizationModelCreator.CreateModelAsPost(newRecipe.Map(), 418);
                        await synchronizationModelCreator.CreateModelAsPost(newRecipe.RecipeItems.Select(r => r.Map()), 419);
                    }
                    if (root.Action == CallCenterConstants.DeleteRecipeAction)
                    {
                        if (int.TryParse(root.DeletedIdOrIds?.ToString(), out int id))
                        {
                            // Looks up the recipe by its call-centre id and removes it by its
                            // local key.
                            var existedRecipe = await db.Recipes.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == id);
                            if (existedRecipe == null)
                                return;
                            // Removal goes through a stub that holds only the key, so EF Core
                            // deletes by Id without tracking the loaded row. The sync delete model
                            // is built from a matching stub, so Map sees only the Id.
                            db.Recipes.Remove(new Recipe() { Id = existedRecipe.Id });
                            await db.SaveChangesAsync();
                            await synchronizationModelCreator.CreateModelAsDelete(new Recipe() { Id = existedRecipe.Id }.Map(), 427);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws when no stored category has this call-centre id, which stops the product action
        /// before anything is written.
        /// </summary>
        private async Task<ProductCategory> FindCategory(TelviDorDbContext db, int categoryId)
        {
            var cat = await db.ProductCategories.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == categoryId);
            if (cat == null)
                throw new Exception($"Can not find category while websocket message");
            return cat;
        }
        /// <summary>
        /// Builds and saves a new product from the message and returns it with its generated Id.
        /// New products are always on sale and use the service percentage. ProductCategoryId is
        /// copied straight from CategoryId, so callers must first replace that field with the local
        /// category Id.
        /// </summary>
        private async Task<Product> CreateProduct(TelviDorDbContext db, CallCenterProduct callCenterProduct)
        {
            var product = new Product
            {
                ArticulId = callCenterProduct.Id,
                InSale = true,
                Price = (decimal)callCenterProduct.Price,
                ProductCategoryId = callCenterProduct.CategoryId,
                Title = callCenterProduct.Title,
                UseInServicePercentage = true,
                BarCode = callCenterProduct.BarCode,
                Icps = callCenterProduct.Icps,
                IsCombo = callCenterProduct.IsCombo,
                PackageCode = callCenterProduct.PackageCode
            };
            // Combo items are built only when the product is a combo and the list is present. Each
            // item links the combo parent and its component by their local Ids, found through
            // their call-centre ids.
            if (callCenterProduct.IsCombo && callCenterProduct.CallCenterProductComboItems != null)
            {
                product.ProductComboItems = new List<ProductComboItem>();
                foreach (var item in callCenterProduct.CallCenterProductComboItems)
                {
                    var parentProduct = await db.Products.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == item.ComboId);
                    var comboItemProduct = await db.Products.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == item.ProductId);

                    product.ProductComboItems.Add(new ProductComboItem()
                    {
                        ComboItemId = comboItemProduct.Id,
                        ProductId = parentProduct.Id,
                        Count = (decimal)item.Count
                    });
                }
            }
            // The product is saved here, before the caller's sync call, so the create and update
            // fallback paths both hand over a stored row.
            db.Products.Add(product);
            await db.SaveChangesAsync();
            return product;
        }
    }
}
