/*
 * Applies incoming synchronization messages to the local database, one handler per entity kind.
 * Each public handler opens its own DI scope and resolves the database context and other services
 * from it. Products and categories are matched first by SyncId and then by ArticulId, copied over
 * with WebsocketMapper, linked to local keys of related rows and saved. Connected SignalR clients
 * are then told to reload. The product handler relies on private helpers for combo components,
 * photos and printer links, and the worker handler uses one for its image. Most other entity kinds
 * are passed on to IWebsocketCRUDService, and only the result is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Common.Services;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Websocket;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Mapper;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Services.WebSocket.Handlers
{
    public class SynchronizationWebsocketCRUDMessageHandler : ISynchronizationWebsocketCRUDMessageHandler
    {
        /// <summary>
        /// Each handler creates a fresh scope from this factory, so the DbContext and other scoped
        /// services resolved inside it live for one message only and are disposed when the handler
        /// returns.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<SynchronizationWebsocketCRUDMessageHandler> _logger;

        public SynchronizationWebsocketCRUDMessageHandler(IServiceScopeFactory serviceScopeFactory,
            ILogger<SynchronizationWebsocketCRUDMessageHandler> logger)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _logger = logger;
        }

        /// <summary>
        /// Upserts one product in this order: resolve the category, find or create the product,
        /// link the warehouse, create or replace photo and combo rows, save, recalculate combos,
        /// sync printer links, then broadcast reloads. A missing category or warehouse returns
        /// early with nothing saved; an unresolved combo component throws out of the method.
        /// </summary>
        public async Task HandleProduct(WebsocketProduct websocketProduct)
        {
            // The whole message is logged before any work, so a message that later aborts can
            // still be inspected.
            _logger.LogInformation("WebsocketProduct {Json}", JsonConvert.SerializeObject(websocketProduct));
            using var scope = _serviceScopeFactory.CreateScope();
            var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();
            var applicationState = scope.ServiceProvider.GetRequiredService<IApplicationStateProvider>();
            // Call-center installs and Telvidor-type synchronization skip warehouse linking and
            // combo recalculation. The warehouse id in the message is then ignored entirely.
            bool ignoreWarehouse = applicationState.IsCallCenter ||
                                   applicationState.SynchronizationType == SynchronizationType.Telvidor;
            var cache = scope.ServiceProvider.GetRequiredService<IMemoryCache>();
            var imageService = scope.ServiceProvider.GetRequiredService<IImageService>();

            using var context = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            // The category is matched by SyncId first and by the remote numeric id in ArticulId
            // only when that fails; a message whose category matches neither is logged and dropped
            // before the product is touched.
            var foundCategory =
                await context.ProductCategories.FirstOrDefaultAsync(x => x.SyncId == websocketProduct.ProductCategorySyncId);
            if (foundCategory == null)
            {
                foundCategory =
                    await context.ProductCategories.FirstOrDefaultAsync(
                        x => x.ArticulId == websocketProduct.ProductCategoryId);
            }

            if (foundCategory == null)
            {
                _logger.LogError("Category with syncId {CategoryId} not found", websocketProduct.ProductCategorySyncId);
                return;
            }

            IEnumerable<ProductComboItem> comboItems = new List<ProductComboItem>();

            var productGroupChanged = false;
            // The same two-step match is used for the product; the ?? makes the ArticulId query
            // run only when the SyncId query returns null.
            var foundProduct = await context.Products.FirstOrDefaultAsync(x => x.SyncId == websocketProduct.SyncId) ??
                               await context.Products.FirstOrDefaultAsync(x => x.ArticulId == websocketProduct.Id);

            var isNewProduct = foundProduct == null;
            // oldPrice is captured before the mapper overwrites Price, so the update branch can
            // detect a change; for a new product it is 0 and is never read.
            var oldPrice = foundProduct?.Price ?? 0;
            foundProduct ??= new Product ();
            // The mapper copies message fields onto the tracked or new entity; keys to related
            // rows are then overwritten below with local ids.
            WebsocketMapper.Set(websocketProduct, foundProduct);

            Warehouse foundWarehouse = null;
            // Warehouse linking runs only when warehouses are not ignored and the id is positive,
            // so a WarehouseId of 0 leaves the product's current WarehouseId as it is. A positive
            // id with no matching local warehouse aborts the message unsaved.
            if (!ignoreWarehouse && websocketProduct.WarehouseId > 0)
            {
                foundWarehouse = await context.Warehouses.FirstOrDefaultAsync(t => t.ArticulId == websocketProduct
                    .WarehouseId);
                if (foundWarehouse == null)
                {
                    _logger.LogError("Warehouse with id {WarehouseId} not found", websocketProduct.WarehouseId);
                    return;
                }

                foundProduct.WarehouseId = foundWarehouse.Id;
            }

            // ProductCategoryId must hold the local primary key of the found category, not the
            // remote id from the message.
            foundProduct.ProductCategoryId = foundCategory.Id;
            // For a new product, the photo and combo rows hang off navigation collections, so EF
            // fills in the product key when SaveChangesAsync below inserts the product.
            if (isNewProduct)
            {
                if (!string.IsNullOrWhiteSpace(websocketProduct.Image))
                {
                    foundProduct.ProductPhotos = new List<ProductPhoto>();
                    var (newImagePath, imageHash) = await imageService.SaveImageFromUrl(websocketProduct.Image);
                    // A failed download yields a null path; the product is then created with an
                    // empty photo list and no hash.
                    if (newImagePath is not null)
                    {
                        foundProduct.ProductPhotos.Add(new ProductPhoto {PhotoPath = newImagePath});
                        foundProduct.ImageHash = imageHash;
                    }
                }

                foundProduct.ProductComboItems = await HandleComboItem(context, websocketProduct);
                context.Products.Add(foundProduct);
                comboItems = foundProduct.ProductComboItems;
            }
            else
            {
                // The combo components are resolved before the old photo and combo rows are
                // deleted, so a missing component aborts the message with both kept.
                var helperItems = await HandleComboItem(context, websocketProduct);

                // Prices are pushed to product group items only on a real change. For example,
                // oldPrice 12.5 with a message price of 12.5 skips the call, while a message price
                // of 13 calls it with the product id and 13.
                if (websocketProduct.Price != oldPrice)
                {
                    await context.SetNewPriceProductGroupItems(foundProduct.Id, websocketProduct.Price);
                }

                // HandleProductPhoto returns null when the message has no image or the download
                // fails, which clears ImageHash.
                foundProduct.ImageHash = await HandleProductPhoto(context, imageService, foundProduct.Id,
                    websocketProduct.Image);

                // Existing combo rows are deleted before the new set is added. An empty or missing
                // ComboItems list therefore leaves the product with no combo items.
                await context.ProductComboItems.Where(x => x.ProductId == foundProduct.Id)
                    .ExecuteDeleteAsync();
                
                // ExecuteDeleteAsync above runs against the database at once and outside the
                // change tracker, so the old combo rows are already gone even if the later
                // SaveChangesAsync throws.
                comboItems = helperItems;
                // Items built by HandleComboItem carry no ProductId; the Select sets each one to
                // the existing product's key as the range is added.
                context.ProductComboItems.AddRange(helperItems.Select(x =>
                {
                    x.ProductId = foundProduct.Id;
                    return x;
                }));

                // The product-group hash is regenerated and productGroupChanged is set only on
                // this update path, so kiosks are told about edited products but not about newly
                // created ones.
                await context.GenerateNewHashForProductGroupsByProductId(foundProduct.Id);
                productGroupChanged = true;
            }

            // This save inserts the new product, which assigns its Id, or persists the update; the
            // combo recalculation and printer queries below need that Id and the saved combo rows.
            await context.SaveChangesAsync();
            // Combo recalculation is skipped for non-combo products and whenever warehouses are
            // ignored.
            if (foundProduct.IsCombo && !ignoreWarehouse)
            {
                await context.RecalculateComboByMainProductsId(new[] {foundProduct.Id});
            }

            // HandleProductPrinter syncs printer links only for products not marked deleted; the
            // block that follows runs the same sync for the product whatever its IsDeleted flag.
            await HandleProductPrinter(context, websocketProduct, foundProduct);

            // A null printer list leaves the links untouched. An empty list differs from any
            // non-empty stored set, so it removes every link.
            if (websocketProduct.WebsocketPrinters != null)
            {
                // The SyncIds drive both the order-sensitive comparison and, translated by EF into
                // an IN filter, the query that loads the matching local printers.
                var syncId = websocketProduct.WebsocketPrinters.Select(t => t.SyncId);
                var productPrinters = await context.ProductPrinterPlaces.Where(t => t.ProductId == foundProduct.Id)
                    .Include(t => t.PrinterPlace).ToListAsync();
                // SequenceEqual compares order as well as content: message [A, B] against stored
                // [B, A] counts as a change, and the links are rebuilt.
                if (!syncId.SequenceEqual(productPrinters.Select(t => t.PrinterPlace.SyncId)))
                {
                    var printers = context.PrinterPlaces.Where(t => syncId.Contains(t.SyncId));
                    var localPrinters = await printers.ToDictionaryAsync(t => t.SyncId);
                    // Printers are created only when fewer local printers match than the message
                    // lists. For example, message A, B, C with only A and C stored gives a count
                    // of 2 against 3, so B is added to both the context and the dictionary.
                    if (localPrinters.Count != websocketProduct.WebsocketPrinters.Count())
                    {
                        foreach (var websocketPrinter in websocketProduct.WebsocketPrinters)
                        {
                            if (!localPrinters.ContainsKey(websocketPrinter.SyncId))
                            {
                                var newPrinter = new PrinterPlace
                                {
                                    SyncId = websocketPrinter.SyncId,
                                    Title = websocketPrinter.Title,
                                    PrinterName = websocketPrinter.PrinterName
                                };
                                context.PrinterPlaces.Add(newPrinter);
                                localPrinters.Add(websocketPrinter.SyncId, newPrinter);
                            }
                        }

                        // Saving here gives the new printers their Ids, which the link rows below
                        // read through localPrinters[...].Id.
                        await context.SaveChangesAsync();
                    }


                    // Existing links are not diffed: all of them are removed and the full message
                    // set is re-added, then both changes are saved together.
                    context.ProductPrinterPlaces.RemoveRange(productPrinters);
                    context.ProductPrinterPlaces.AddRange(websocketProduct.WebsocketPrinters.Select(t =>
                        new ProductPrinterPlace {ProductId = foundProduct.Id, PrinterPlaceId = localPrinters[t.SyncId].Id}));
                    await context.SaveChangesAsync();
                }
            }

            // KioskHub clients get KioskMenuChanged only after the update path regenerated group
            // hashes.
            if (productGroupChanged)
            {
                var kioskHubContext = scope.ServiceProvider.GetRequiredService<IHubContext<KioskHub>>();
                await kioskHubContext.Clients.All.SendAsync("KioskMenuChanged");
            }


            // Every CommonHub client is told to reload the menu after any product message that got
            // this far. The ComboItem cache entry is then removed, so no stale value remains under
            // that key.
            await hubContext.Clients.All.SendAsync("ReloadMenu");
            cache.Remove("ComboItem");
        }

        /// <summary>
        /// Performs the same printer-link sync as HandleProduct, skipped for deleted products. Here
        /// the link rows reference the PrinterPlace entity rather than its Id, so EF resolves the
        /// key when it saves.
        /// </summary>
        private async Task HandleProductPrinter(TelviDorDbContext context, WebsocketProduct websocketProduct,
            Product product)
        {
            if (websocketProduct.WebsocketPrinters != null)
            {
                if (!product.IsDeleted)
                {
                    {
                        var syncId = websocketProduct.WebsocketPrinters.Select(t => t.SyncId);
                        var productPrinters = await context.ProductPrinterPlaces.Where(t => t.ProductId == product.Id)
                            .Include(t => t.PrinterPlace).ToListAsync();
                        if (!syncId.SequenceEqual(productPrinters.Select(t => t.PrinterPlace.SyncId)))
                        {
                            var printers = context.PrinterPlaces.Where(t => syncId.Contains(t.SyncId));
                            var localPrinters = await printers.ToDictionaryAsync(t => t.SyncId);
                            if (localPrinters.Count != websocketProduct.WebsocketPrinters.Count())
                            {
                                foreach (var websocketPrinter in websocketProduct.WebsocketPrinters)
                                {
                                    if (!localPrinters.ContainsKey(websocketPrinter.SyncId))
                                    {
                                        var newPrinter = new PrinterPlace
                                        {
                                            SyncId = websocketPrinter.SyncId,
                                            Title = websocketPrinter.Title,
                                            PrinterName = websocketPrinter.PrinterName
                                        };
                                        context.PrinterPlaces.Add(newPrinter);
                                        localPrinters.Add(websocketPrinter.SyncId, newPrinter);
                                    }
                                }

                                await context.SaveChangesAsync();
                            }


                            context.ProductPrinterPlaces.RemoveRange(productPrinters);
                            context.ProductPrinterPlaces.AddRange(websocketProduct.WebsocketPrinters.Select(t =>
                                new ProductPrinterPlace {ProductId = product.Id, PrinterPlace = localPrinters[t.SyncId]}));
                            await context.SaveChangesAsync();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Upserts one category: it matches the row, maps fields, links a parent when one is given,
        /// replaces the image, inserts the row when it is new, then tells CommonHub clients to
        /// reload the menu.
        /// </summary>
        public async Task HandleCategory(WebsocketCategory websocketCategory)
        {
            _logger.LogInformation("WebsocketCategory {Json}", JsonConvert.SerializeObject(websocketCategory));
            using var scope = _serviceScopeFactory.CreateScope();
            var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();
            var imageService = scope.ServiceProvider.GetRequiredService<IImageService>();

            using var context = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            // As with products, SyncId is tried first and ArticulId only as a fallback; a miss on
            // both starts a new category.
            var category =
                await context.ProductCategories.FirstOrDefaultAsync(x => x.SyncId == websocketCategory.SyncId) ??
                await context.ProductCategories.FirstOrDefaultAsync(x => x.ArticulId == websocketCategory.Id);

            category ??= new ProductCategory();
            WebsocketMapper.Set(websocketCategory, category);

            // A ParentCategoryId of 0 or less skips parent linking. A positive id with no local
            // match aborts the message before anything is saved.
            if (websocketCategory.ParentCategoryId > 0)
            {
                //если по сусщности не нашли, то ищем родительскую категорию по articulId
                var parentCategory =
                    await context.ProductCategories.FirstOrDefaultAsync(
                        t => t.SyncId == websocketCategory.ParentCategorySyncId) ??
                    await context.ProductCategories.FirstOrDefaultAsync(t => t.ArticulId == websocketCategory.ParentCategoryId);
                if (parentCategory == null)
                {
                    _logger.LogError("Parent category with id {ParentCategoryId} not found",
                        websocketCategory.ParentCategoryId);
                    return;
                }

                // The parent key is the local primary key of the found parent, not the id from the
                // message.
                category.ParentCategoryId = parentCategory.Id;
            }

            // The current image file is deleted on every message, before the new download, so the
            // old file is dropped even when the message carries the same image.
            imageService.DeleteImages(new[] {category.Image});
            category.Image = null;

            var (newImagePath, imageHash) = await imageService.SaveImageFromUrl(websocketCategory.Image);
            // When the download yields no path, the category is left with no image.
            if (newImagePath is not null)
            {
                category.Image = newImagePath;
                category.ImageHash = imageHash;
            }

            // Id 0 marks a category created above; an existing one is tracked from the query and
            // saved as an update.
            if (category.Id == 0)
            {
                context.ProductCategories.Add(category);
            }

            await context.SaveChangesAsync();

            await hubContext.Clients.All.SendAsync("ReloadMenu");
        }

        /// <summary>
        /// Upserts one worker matched only by ArticulId, loading its permissions so they can be
        /// replaced as a whole.
        /// </summary>
        public async Task HandleWorker(WebsocketWorker websocketWorker)
        {
            _logger.LogInformation("WorkerChanged {0}", JsonConvert.SerializeObject(websocketWorker));
            using var scope = _serviceScopeFactory.CreateScope();
            var imageService = scope.ServiceProvider.GetRequiredService<IWorkerImageService>();

            using var context = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            var worker =
                await context.Workers.Include(t => t.Permissions).FirstOrDefaultAsync(x =>
                    x.ArticulId == websocketWorker.Id);

            // A new worker gets an empty permission list, so RemoveRange has nothing to remove and
            // the loop below can add to it.
            worker ??= new Worker {Permissions = new List<WorkerPermission>()};

            WebsocketMapper.Set(websocketWorker, worker);

            await HandleWorkerPhoto(imageService, worker, websocketWorker.Image);

            // Every stored permission row is marked for deletion, then one new row is added per
            // name in the message. For example, stored [A, B] and message [B, C] ends with rows B
            // and C, where B is a fresh row.
            context.WorkerPermissions.RemoveRange(worker.Permissions);
            foreach (var permission in websocketWorker.Permissions)
            {
                worker.Permissions.Add(new WorkerPermission {Name = permission});
            }

            // Id 0 marks a worker created above and therefore not yet tracked.
            if (worker.Id == 0)
            {
                context.Workers.Add(worker);
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Replaces the first stored photo of a product and returns the new image hash. It returns
        /// null when there is no URL or the download fails, and the old photo row then stays marked
        /// for removal.
        /// </summary>
        private async Task<string> HandleProductPhoto(TelviDorDbContext dbContext, IImageService imageService,
            int productId, string imageUrl)
        {
            var productPhoto = await dbContext.ProductPhotos.FirstOrDefaultAsync(x => x.ProductId == productId);
            if (productPhoto != null)
            {
                // The old file is deleted before the download is attempted, so a failed download
                // still loses the previous image.
                imageService.DeleteImages(new[] {productPhoto.PhotoPath});
                dbContext.ProductPhotos.Remove(productPhoto);
            }

            if (string.IsNullOrWhiteSpace(imageUrl))
            {
                return null;
            }

            var (newImagePath, imageHash) = await imageService.SaveImageFromUrl(imageUrl);
            if (newImagePath == null)
            {
                return null;
            }

            if (productPhoto == null)
            {
                productPhoto = new ProductPhoto
                {
                    ProductId = productId,
                    PhotoPath = newImagePath
                };
                dbContext.ProductPhotos.Add(productPhoto);
            }
            else
            {
                productPhoto.PhotoPath = newImagePath;
                // Setting the state to Modified overrides the Deleted state set by Remove above,
                // so the existing row is updated with the new path instead of being deleted.
                dbContext.Entry(productPhoto).State = EntityState.Modified;
            }

            return imageHash;
        }

        /// <summary>
        /// Deletes the worker's current image file first, then downloads the new one. A blank URL
        /// or a failed download leaves ImagePath null while ImageHash keeps its previous value.
        /// </summary>
        private async Task HandleWorkerPhoto(IWorkerImageService workerImageService, Worker worker, string imageUrl)
        {
            if (!string.IsNullOrWhiteSpace(worker.ImagePath))
            {
                workerImageService.DeleteImages(new[] {worker.ImagePath});
                worker.ImagePath = null;
            }

            if (!string.IsNullOrWhiteSpace(imageUrl))
            {
                var (newImagePath, imageHash) = await workerImageService.SaveImageFromUrl(imageUrl);
                if (newImagePath == null)
                {
                    return;
                }

                worker.ImagePath = newImagePath;
                worker.ImageHash = imageHash;
            }
        }

        /// <summary>
        /// Turns the message's combo components into unsaved ProductComboItem rows keyed by local
        /// product ids; null or empty input gives an empty list.
        /// </summary>
        private async Task<List<ProductComboItem>> HandleComboItem(TelviDorDbContext context,
            WebsocketProduct websocketProduct)
        {
            List<ProductComboItem> comboItems = new();
            if (websocketProduct.ComboItems != null && websocketProduct.ComboItems.Any())
            {
                foreach (var comboItem in websocketProduct.ComboItems)
                {
                    // Components are matched only by SyncId and read untracked, since only the Id
                    // is used.
                    var product = await context.Products.AsNoTracking().FirstOrDefaultAsync(x =>
                        x.SyncId == comboItem.ComboProductSyncId);

                    if (product == null)
                    {
                        // A single unresolved component throws ArgumentException, which propagates
                        // out of HandleProduct; the text carries the remote ComboProductId for the
                        // log.
                        throw new ArgumentException(
                            $"product doesnt exist in comboProduct {comboItem.ComboProductId}");
                    }

                    // Count is copied as sent; ProductId is left unset for the caller to fill in.
                    comboItems.Add(new ProductComboItem {ComboItemId = product.Id, Count = comboItem.Count});
                }
            }

            return comboItems;
        }

        /// <summary>
        /// Ingredient handling lives in IWebsocketCRUDService; this wrapper opens a scope, logs the
        /// service message and returns on failure, and logs success otherwise.
        /// </summary>
        public async Task HandleIngredient(WebsocketIngredient ingredientWeb)
        {
            _logger.LogInformation("Ingredient changed {0}", JsonConvert.SerializeObject(ingredientWeb));
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleIngredient(ingredientWeb);
            if (!result.IsSuccess)
            {
                _logger.LogError(result.Message);
                return;
            }

            _logger.LogInformation("Successfully handled ingredient");
        }

        public async Task HandleUnitType(WebsocketUnitType unitTypeWeb)
        {
            // The service result is not inspected, so the same success line is logged after any
            // return.
            _logger.LogInformation("UnitType changed {0}", unitTypeWeb.ToString());
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleUnitType(unitTypeWeb);

            _logger.LogInformation("Successfully handled unitType");
        }

        /// <summary>
        /// Like HandleIngredient, a failed result logs its message and returns before the success
        /// line.
        /// </summary>
        public async Task HandleRecipe(WebsocketRecipe recipeWeb)
        {
            _logger.LogInformation("Recipe changed {0}", JsonConvert.SerializeObject(recipeWeb));
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleRecipe(recipeWeb);
            if (!result.IsSuccess)
            {
                _logger.LogError(result.Message);
                return;
            }

            _logger.LogInformation("Successfully handled recipe");
        }

        /// <summary>
        /// The result is not inspected here either; the success line is logged after any return.
        /// </summary>
        public async Task HandleIngredientCategory(WebsocketIngredientCategory websocketIngredientCategoryWeb)
        {
            _logger.LogInformation("Ingredient category changed {0}", websocketIngredientCategoryWeb.ToString());
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleIngredientCategory(websocketIngredientCategoryWeb);

            _logger.LogInformation("Successfully handled Ingredient category");
        }

        public async Task HandleProvider(WebsocketProvider provider)
        {
            _logger.LogInformation("Provider changed {0}", JsonConvert.SerializeObject(provider));
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleProvider(provider);

            _logger.LogInformation("Successfully handled provider");
        }

        /// <summary>
        /// The result's IsSuccess and Message are only logged; no client notification is sent.
        /// </summary>
        public async Task HandleTransactionCategory(WebsocketTransactionCategory websocketTransactionCategory)
        {
            _logger.LogInformation("Transaction category request {0}", JsonConvert.SerializeObject(websocketTransactionCategory));
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleTransactionCategory(websocketTransactionCategory);

            _logger.LogInformation($"Transaction category handled response is {result.IsSuccess} : {result.Message}");
        }

        public async Task HandleTransactionCategoryItem(WebsocketTransactionCategoryItem websocketTransactionCategoryItem)
        {
            _logger.LogInformation("Transaction category item request {0}", JsonConvert.SerializeObject(websocketTransactionCategoryItem));
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleTransactionCategoryItem(websocketTransactionCategoryItem);

            _logger.LogInformation($"Transaction category item handled response is {result.IsSuccess} : {result.Message}");
        }

        public async Task HandleAccount(WebsocketAccount account)
        {
            _logger.LogInformation("Account changed {0}", JsonConvert.SerializeObject(account));
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleAccount(account);

            _logger.LogInformation($"Account changed response is {result.IsSuccess} : {result.Message}");
        }

        /// <summary>
        /// The PAYMENT_METHOD_CHANGED broadcast goes out after the service call whether or not it
        /// succeeded.
        /// </summary>
        public async Task HandlePaymentMethod(WebsocketPaymentMethod websocketPaymentMethod)
        {
            _logger.LogInformation("Paymentmethod changed {0}", JsonConvert.SerializeObject(websocketPaymentMethod));
            using var scope = _serviceScopeFactory.CreateScope();
            var hub = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandlePaymentMethod(websocketPaymentMethod);
            await hub.Clients.All.SendAsync("PAYMENT_METHOD_CHANGED");
            _logger.LogInformation($"Paymentmethod changed response is {result.IsSuccess} : {result.Message}");
        }

        public async Task HandleFavouriteProduct(WebsocketFavouriteProduct websocketFavouriteProduct)
        {
            _logger.LogInformation("FavouriteProduct changed {0}", JsonConvert.SerializeObject(websocketFavouriteProduct));
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleFavouriteProduct(websocketFavouriteProduct);

            _logger.LogInformation($"FavouriteProduct changed response is {result.IsSuccess} : {result.Message}");
        }

        /// <summary>
        /// The whole collection is handed to the service in one call and its single result is
        /// logged.
        /// </summary>
        public async Task HandleFavouriteProducts(IEnumerable<WebsocketFavouriteProduct> websocketFavouriteProducts)
        {
            _logger.LogInformation("FavouriteProducts changed {0}",
                JsonConvert.SerializeObject(websocketFavouriteProducts));
            using var scope = _serviceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleFavouriteProducts(websocketFavouriteProducts);

            _logger.LogInformation($"FavouriteProducts changed response is {result.IsSuccess} : {result.Message}");
        }

        /// <summary>
        /// The single reason is wrapped in a one-element array for the batch service method, and
        /// clients are told to reload cancel reasons afterwards whatever the result.
        /// </summary>
        public async Task HandleCancelReason(WsCancelReason wsCancelReason)
        {
            _logger.LogInformation("CancelReason changed {Json}", JsonConvert.SerializeObject(wsCancelReason));
            using var scope = _serviceScopeFactory.CreateScope();
            var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();

            var service = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

            var result = await service.HandleCancelReasons(new[] {wsCancelReason});

            _logger.LogInformation($"CancelReason changed response is {result.IsSuccess} : {result.Message}");

            await hubContext.Clients.All.SendAsync("RELOAD_CANCEL_REASONS");
        }
    }
}
