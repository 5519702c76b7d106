/*
 * Records production runs in which ingredients drawn from one warehouse are turned into
 * semi-products stocked in another. Each run is a container holding creations, and each creation
 * holds the consumed items. The read methods project containers into DTOs through single EF Core
 * queries. ManageSemiProduct creates or edits a container; when it is accepted, the method moves
 * stock between the two warehouses and stores new self price rows built by Map and the injected
 * price calculator. CancelCreation reverses an accepted container's stock movement and deletes its
 * price rows. After such changes, dependent prices are recomputed either inline or through the
 * fire-and-forget service in its own DI scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Price;
using Telvidor.Application.Common;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// Holds no state beyond the injected context and calculators, so every method works through
    /// the shared DbContext, and tracked changes stay pending until SaveChangesAsync.
    /// </summary>
    public class SemiProductCreationService : ISemiProductCreationService
    {
        /// <summary>
        /// Entities loaded or added here by ManageSemiProduct and CancelCreation are tracked until
        /// the method saves, so stock rows fetched twice in one call refer to the same object.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly IIngredientPriceCalculator _ingredientPriceCalculator;
        /// <summary>
        /// Runs the given delegate with a scope of its own; the delegates below resolve their
        /// services from that scope's ServiceProvider instead of using the fields of this instance.
        /// </summary>
        private readonly IFireAndForgetService _fireAndForgetService;

        public SemiProductCreationService(
            TelviDorDbContext dbContext,
            IIngredientPriceCalculator ingredientPriceCalculator, 
            IFireAndForgetService fireAndForgetService)
        {
            _dbContext = dbContext;
            _ingredientPriceCalculator = ingredientPriceCalculator;
            _fireAndForgetService = fireAndForgetService;
        }

        /// <summary>
        /// Builds one server-side projection for a container, its creations and their items, with
        /// the stock and latest self price per warehouse; yields null when no container has the id.
        /// </summary>
        public Task<SemiProductContainerDto> GetSemiProduct(int id)
        {
            // Kept as IQueryable so the price lookups inside the projection compose into the same
            // SQL query instead of running once per row in memory.
            var selfPrices = _dbContext.IngredientSelfPrices.AsQueryable();
            // For each ingredient warehouse, the price is the newest self price by Date for that
            // ingredient and warehouse, or 0 when none exists; the following Any flag separates
            // "no price" from a real price of 0. A produced ingredient without a recipe gets
            // PortionYield 1.
            return _dbContext.SemiProductCreationContainers.Select(x => new SemiProductContainerDto
            {
                AcceptedDate = x.AcceptedAt.Value,
                FromWarehouseId = x.FromWarehouseId.Value,
                ToWarehouseId = x.ToWarehouseId.Value,
                Id = x.Id,
                SemiProductCreations = x.SemiProductCreationItems.Select(f => new SemiProductCreationDto
                {
                    Id = f.Id,
                    ContainerQuantity = f.ContainerQuantity,
                    Ingredient = new IngredientDto
                    {
                        Id = f.Ingredient.Id,
                        Title = f.Ingredient.Title,
                        UnitType = f.Ingredient.UnitType,
                        WeightPerUnitKg = f.Ingredient.WeightPerUnitKg,
                        Warehouses = f.Ingredient.IngredientWarehouses.Select(iw => new IngredientWarehouseDto(iw.WarehouseId.Value, iw.Count,
                            selfPrices.Where(sp => 
                                    sp.IngredientId == f.IngredientId && 
                                    sp.WarehouseId == iw.WarehouseId)
                                .OrderByDescending(t => t.Date)
                                .Select(sp => sp.Price)
                                .FirstOrDefault(), 
                            selfPrices.Any(sp => 
                                sp.IngredientId == f.IngredientId && 
                                sp.WarehouseId == iw.WarehouseId))),
                        Recipe = new EntityRecipeDto
                        {
                            PortionYield = f.Ingredient.Recipe == null ? 1 : f.Ingredient.Recipe.PortionYield
                        }
                    },
                    IngredientId = f.IngredientId,
                    SemiProductCreationItems = f.SemiProductCreationItems.Select(i => new SemiProductCreationItemDto
                    {
                        Id = i.Id,
                        RecipeCount = i.RecipeCount,
                        TotalCount = i.TotalCount,
                        Ingredient = new IngredientDto
                        {
                            Id = i.Ingredient.Id,
                            Title = i.Ingredient.Title,
                            UnitType = i.Ingredient.UnitType,
                            Warehouses = i.Ingredient.IngredientWarehouses.Select(iw => new IngredientWarehouseDto(iw.WarehouseId.Value, iw.Count,
                                selfPrices.Where(sp => 
                                        sp.IngredientId == i.IngredientId && 
                                        sp.WarehouseId == iw.WarehouseId)
                                    .OrderByDescending(t => t.Date)
                                    .Select(sp => sp.Price)
                                    .FirstOrDefault(), 
                                selfPrices.Any(sp => 
                                    sp.IngredientId == i.IngredientId && 
                                    sp.WarehouseId == iw.WarehouseId)))
                        },
                        IngredientId = i.IngredientId
                    }).ToList()
                }).ToList()
            }).FirstOrDefaultAsync(t => t.Id == id);
        }

        /// <summary>
        /// Returns one page of container summaries plus the total number of matching containers,
        /// newest first.
        /// </summary>
        public async Task<PaginationObject<SemiProductDisplayDto>> GetSemiProducts(IEnumerable<int> idList, DateTime from, DateTime to, int currentPage, int pageSize, string searchingString)
        {
            // Compares whole days only, so a container created at any time on the `to` day is
            // still included.
            var q = _dbContext.SemiProductCreationContainers
                .Where(x => x.CreatedAt.Date >= from.Date && x.CreatedAt.Date <= to.Date);

            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike is PostgreSQL's case-insensitive LIKE; wrapping the text in % matches it
                // anywhere in the title of any produced ingredient in the container.
                q = q.Where(x => x.SemiProductCreationItems.Where(f => EF.Functions.ILike(f.Ingredient.Title, $"%{searchingString}%")).Any());
            }

            // An empty idList applies no filter; otherwise a container matches when at least one
            // of its creations produces an ingredient from the list (the consumed items are not
            // checked).
            if (idList.Any())
            {
                q = q.Where(x => x.SemiProductCreationItems.Any(s => idList.Contains(s.IngredientId)));
            }

            // Pages start at 1: currentPage 3 with pageSize 20 skips 40 rows and takes 20. Total
            // is the sum of the SelfPrice stored on each creation.
            var items = await q.Select(x => new SemiProductDisplayDto
            {
                CreatedAt = x.CreatedAt,
                Status = x.Status,
                Id = x.Id,
                WorkerId = x.WorkerId,
                WorkerName = x.Worker.Name,
                WorkerCanceledName = x.WorkerCanceledId != null ? x.WorkerCanceled.Name : null,
                FromWarehouseId = x.FromWarehouseId.Value,
                AcceptedAt = x.AcceptedAt,
                FromWarehouse = x.FromWarehouse.Title,
                ToWarehouse = x.ToWarehouse.Title,
                ToWarehouseId = x.ToWarehouseId.Value,
                Total = x.SemiProductCreationItems.Sum(ss => ss.SelfPrice),
                Ingredients = x.SemiProductCreationItems.Select(f => f.Ingredient.Title).ToList()
            }).OrderByDescending(x => x.CreatedAt).Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync();   

            // Counted on q before ordering and paging, so ItemsCount is the full number of
            // matches, not the page size.
            var result = new PaginationObject<SemiProductDisplayDto>
            {
                Items = items,
                ItemsCount = await q.CountAsync()
            };

            return result;
        }

        /// <summary>
        /// Creates a container (Id 0) or edits an existing one. An earlier accepted movement is
        /// reversed first, then the DTO's creations and items are written and, when accepting,
        /// stock is moved. The method saves twice: once so the container gets an Id, then again to
        /// store the price rows tagged with that Id. After that, recalculation is triggered.
        /// </summary>
        public async Task<SemiProductCreationContainer> ManageSemiProduct(SemiProductContainerDto semiProductCreationDto, int workerId)
        {
            // Stays empty unless the DTO accepts, so saving a draft stores no price rows and sets
            // every creation's SelfPrice to 0.
            var ingredeintSelfPrices = Enumerable.Empty<IngredientSelfPrice>();

            if (semiProductCreationDto.Accept)
            {
                // Prices are derived from the DTO alone, before the container is loaded, using the
                // source warehouse and the accepted date.
                var ingredientIncome = await Map(semiProductCreationDto);
                ingredeintSelfPrices = await _ingredientPriceCalculator.CreateNewIngredientSelfPrice(ingredientIncome);
            }

            SemiProductCreationContainer semiProductCreationContainer = null;

            if (semiProductCreationDto.Id > 0)
            {
                var productCreation = await _dbContext.SemiProductCreationContainers.FirstOrDefaultAsync(t => t.Id == semiProductCreationDto.Id);
                semiProductCreationContainer = productCreation;
            }
            else
            {
                // CreatedAt, WorkerId and ArticulId are set only for a new container; the status
                // and warehouse fields are reassigned below for both cases anyway.
                semiProductCreationContainer = new SemiProductCreationContainer
                { 
                    CreatedAt = DateTime.Now,
                    WorkerId = workerId,
                    SemiProductCreationItems = new List<SemiProductCreation>(),
                    Status = semiProductCreationDto.Accept ? SemiProductCreationStatus.Accepted : SemiProductCreationStatus.New,
                    AcceptedAt = semiProductCreationDto.AcceptedDate,
                    AcceptedWorkerId = semiProductCreationDto.Accept ? workerId : null,
                    FromWarehouseId = semiProductCreationDto.FromWarehouseId,
                    ToWarehouseId = semiProductCreationDto.ToWarehouseId,
                    ArticulId = semiProductCreationDto.ArticulId
                };
            }

            // Captured before the fields are overwritten: a new container has Id 0 and is never
            // "was accepted", and the reversal must use the old warehouses so that moving a
            // container to other warehouses takes stock back from where it was placed.
            var wasAccepted = semiProductCreationContainer.Id > 0 && semiProductCreationContainer.Status == SemiProductCreationStatus.Accepted;
            var previousFromWarehouseId = semiProductCreationContainer.FromWarehouseId;
            var previousToWarehouseId = semiProductCreationContainer.ToWarehouseId;

            semiProductCreationContainer.Status = semiProductCreationDto.Accept ? SemiProductCreationStatus.Accepted : SemiProductCreationStatus.New;
            semiProductCreationContainer.AcceptedAt = semiProductCreationDto.AcceptedDate;
            semiProductCreationContainer.AcceptedWorkerId = semiProductCreationDto.Accept ? workerId : null;
            semiProductCreationContainer.FromWarehouseId = semiProductCreationDto.FromWarehouseId;
            semiProductCreationContainer.ToWarehouseId = semiProductCreationDto.ToWarehouseId;

            // Caches stock rows by ingredient and warehouse so the reversal and the new movement
            // adjust one object. For example, reversing 10 and then adding 12 on the same pair
            // leaves a net change of +2.
            var ingredientWarehouses = new Dictionary<IngredientWarehouseKey, IngredientWarehouse>();

            // A container that was accepted before has its earlier stock movement reversed first,
            // so the movement below replaces it.
            if (wasAccepted)
            {
                // Loaded from the database before any of the DTO's changes, so these are the
                // quantities that were actually moved last time.
                var previousCreations = await _dbContext.SemiProductCreations
                    .Include(x => x.SemiProductCreationItems)
                    .Where(x => x.SemiProductCreationContainerId == semiProductCreationContainer.Id)
                    .ToListAsync();

                foreach (var previousCreation in previousCreations)
                {
                    var previousKey = new IngredientWarehouseKey(previousCreation.IngredientId, previousToWarehouseId.Value);
                    if (!ingredientWarehouses.ContainsKey(previousKey))
                    {
                        ingredientWarehouses.Add(previousKey, await _dbContext.GetOrCreateIngredientWarehouse(previousCreation.IngredientId, previousToWarehouseId.Value));
                    }
                    // The earlier output was ContainerQuantity × PortionYield, for example 3 × 4 =
                    // 12 units taken back out of the old target warehouse.
                    ingredientWarehouses[previousKey].Count -= previousCreation.ContainerQuantity * previousCreation.PortionYield;
                    ingredientWarehouses[previousKey].LastUpdated = DateTime.Now;

                    foreach (var previousItem in previousCreation.SemiProductCreationItems)
                    {
                        var previousItemKey = new IngredientWarehouseKey(previousItem.IngredientId, previousFromWarehouseId.Value);
                        if (!ingredientWarehouses.ContainsKey(previousItemKey))
                        {
                            ingredientWarehouses.Add(previousItemKey, await _dbContext.GetOrCreateIngredientWarehouse(previousItem.IngredientId, previousFromWarehouseId.Value));
                        }
                        // The earlier consumption is returned to the old source warehouse in full.
                        ingredientWarehouses[previousItemKey].Count += previousItem.TotalCount;
                        ingredientWarehouses[previousItemKey].LastUpdated = DateTime.Now;
                    }
                }
            }

            foreach (var semiProductCreationItemDto in semiProductCreationDto.SemiProductCreations)
            {
                // Looked up by the new target warehouse; there is no match when not accepting,
                // which makes SelfPrice 0 below.
                var semiproductSelfPrice = ingredeintSelfPrices.FirstOrDefault(t => t.IngredientId == semiProductCreationItemDto.IngredientId 
                    && t.WarehouseId == semiProductCreationContainer.ToWarehouseId);

                var recipe = await _dbContext.Recipes.FirstOrDefaultAsync(t => t.IngredientId == semiProductCreationItemDto.IngredientId);

                // With no recipe the yield here is 0, so accepting such a creation adds no stock
                // to the target warehouse.
                var portionYield = recipe == null ? 0 : recipe.PortionYield;

                SemiProductCreation semiProductCreation;

                // An existing creation is loaded by id and its price, quantity and yield are
                // overwritten below; its ingredient and articul stay as stored.
                if (semiProductCreationItemDto.Id > 0)
                {
                    semiProductCreation = await _dbContext.SemiProductCreations.FirstOrDefaultAsync(t => t.Id == semiProductCreationItemDto.Id);
                }
                else
                {
                    semiProductCreation = new SemiProductCreation
                    {
                        ContainerQuantity = semiProductCreationItemDto.ContainerQuantity,
                        IngredientId = semiProductCreationItemDto.IngredientId,
                        ArticulId = semiProductCreationItemDto.ArticulId,
                        SelfPrice = semiproductSelfPrice == null ? 0 : semiproductSelfPrice.Price,
                        SemiProductCreationContainerId = semiProductCreationContainer.Id,
                        SemiProductCreationItems = new List<SemiProductCreationItem>(),
                        PortionYield = portionYield
                    };

                    // For an existing container the creation is added to the DbSet with the known
                    // foreign key; for a new one it goes into the container's collection so EF
                    // sets the key when the graph is inserted.
                    if (semiProductCreationContainer.Id > 0)
                    {
                        _dbContext.SemiProductCreations.Add(semiProductCreation);
                    }
                    else
                    {
                        semiProductCreationContainer.SemiProductCreationItems.Add(semiProductCreation);
                    }
                }

                semiProductCreation.SelfPrice = semiproductSelfPrice == null ? 0 : semiproductSelfPrice.Price;
                semiProductCreation.ContainerQuantity = semiProductCreationItemDto.ContainerQuantity;
                semiProductCreation.PortionYield = portionYield;

                // The target stock row is fetched before the items so it is ready for the output
                // added after them.
                var semiProductCreationIngredientWarehouseKey = new IngredientWarehouseKey(semiProductCreationItemDto.IngredientId, semiProductCreationContainer.ToWarehouseId.Value);

                if (!ingredientWarehouses.ContainsKey(semiProductCreationIngredientWarehouseKey))
                {
                    var semiProductCreationIngredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(semiProductCreationItemDto.IngredientId, semiProductCreationContainer.ToWarehouseId.Value);
                    ingredientWarehouses.Add(semiProductCreationIngredientWarehouseKey, semiProductCreationIngredientWarehouse);
                }

                var semiProductCreationIngredientWarehouse2 = ingredientWarehouses[semiProductCreationIngredientWarehouseKey];

                // For an existing container, all stored items of the container are deleted and the
                // DTO items are inserted again. Because this runs once per creation, and a query
                // only returns rows already in the database, items added in earlier iterations are
                // not caught by it.
                if (semiProductCreationContainer.Id > 0)
                {
                    var semiProductsToRemove = await _dbContext.SemiProductCreationItems
                        .Where(t => t.SemiProductCreation.SemiProductCreationContainerId == semiProductCreationContainer.Id)
                        .ToListAsync();

                    _dbContext.SemiProductCreationItems.RemoveRange(semiProductsToRemove);
                }

                foreach (var semiproductCreationItemDto in semiProductCreationItemDto.SemiProductCreationItems)
                {
                    // Items with a zero count are neither stored nor taken from stock.
                    if (semiproductCreationItemDto.TotalCount == 0)
                    {
                        continue;
                    }

                    // Only an accepted container draws stock, always from the new source
                    // warehouse.
                    if (semiProductCreationContainer.Status == SemiProductCreationStatus.Accepted)
                    {
                        var wKey = new IngredientWarehouseKey(semiproductCreationItemDto.IngredientId, semiProductCreationContainer.FromWarehouseId.Value);

                        if (!ingredientWarehouses.ContainsKey(wKey))
                        {
                            var w = await _dbContext.GetOrCreateIngredientWarehouse(semiproductCreationItemDto.IngredientId, semiProductCreationContainer.FromWarehouseId.Value);

                            ingredientWarehouses.Add(wKey, w);
                        }

                        var ingredientWarehouse = ingredientWarehouses[wKey];
                        ingredientWarehouse.Count -= semiproductCreationItemDto.TotalCount;
                        ingredientWarehouse.LastUpdated = DateTime.Now;
                    }

                    // The item's price is the current self price at the source warehouse, or 0
                    // when there is none.
                    var selfPrice = await _dbContext.GetCurrentIngredientSelfPrice(semiproductCreationItemDto.IngredientId, semiProductCreationContainer.FromWarehouseId.Value);

                    var item = new SemiProductCreationItem
                    {
                        TotalCount = semiproductCreationItemDto.TotalCount,
                        IngredientId = semiproductCreationItemDto.IngredientId,
                        ArticulId = semiproductCreationItemDto.ArticulId,
                        SelfPrice = selfPrice != null ? selfPrice.Price : 0,
                        RecipeCount = semiproductCreationItemDto.RecipeCount,
                        SemiProductCreationId = semiProductCreation.Id
                    };

                    // The item is added directly only when both parent rows already exist;
                    // otherwise it rides on the creation's collection so EF fills in
                    // SemiProductCreationId on insert.
                    if (semiProductCreationContainer.Id > 0 && semiProductCreation.Id > 0)
                    {
                        _dbContext.SemiProductCreationItems.Add(item);
                    }
                    else
                    {
                        semiProductCreation.SemiProductCreationItems.Add(item);
                    }
                }

                if (semiProductCreationContainer.Status == SemiProductCreationStatus.Accepted)
                {
                    // The output added is ContainerQuantity × PortionYield, for example 2
                    // containers × yield 5 = 10 units in the target warehouse.
                    semiProductCreationIngredientWarehouse2.Count += semiProductCreation.ContainerQuantity * semiProductCreation.PortionYield;
                    semiProductCreationIngredientWarehouse2.LastUpdated = DateTime.Now;
                }
            }

            // A new container is added once, after its graph is built, so its creations and items
            // are inserted with it.
            if (semiProductCreationContainer.Id == 0)
            {
                _dbContext.SemiProductCreationContainers.Add(semiProductCreationContainer);
            }

            // Creations the caller dropped are deleted by id; FindAsync returns the tracked
            // instance if one is already loaded.
            if (semiProductCreationDto.RemovedSemiProductsIdList != null)
            {
                foreach (var  removedSemiProducIdt in semiProductCreationDto.RemovedSemiProductsIdList)
                {
                    var semiProductCreation = await _dbContext.SemiProductCreations.FindAsync(removedSemiProducIdt);
                    _dbContext.SemiProductCreations.Remove(semiProductCreation);
                }
            }

            // This first save gives a new container its generated Id, which the price rows below
            // need as ModelId.
            await _dbContext.SaveChangesAsync();

            // Price rows created by the earlier acceptance are removed, so accepting again
            // replaces them instead of adding duplicates.
            if (wasAccepted)
            {
                _dbContext.IngredientSelfPrices.RemoveRange(await _dbContext.IngredientSelfPrices
                    .Where(x => x.ModelType == IngredientSelfPriceModelType.Creation && x.ModelId == semiProductCreationContainer.Id)
                    .ToListAsync());
            }

            // Each new price row is tagged with the Creation type and this container's id, so
            // re-accepting and cancelling can find it again.
            foreach (var ingredientSelfPrice in ingredeintSelfPrices)
            {
                ingredientSelfPrice.ModelType = IngredientSelfPriceModelType.Creation;
                ingredientSelfPrice.ModelId = semiProductCreationContainer.Id;

                _dbContext.Add(ingredientSelfPrice);
            }

            await _dbContext.SaveChangesAsync();

            // Recalculation runs only when the container ends up accepted after this call.
            if (semiProductCreationContainer.Status == SemiProductCreationStatus.Accepted)
            {
                // Both id lists are deferred LINQ queries over the DTO and are enumerated only
                // when the calculator uses them.
                var relatedIngredientsIdList = semiProductCreationDto.SemiProductCreations
                    .SelectMany(t => t.SemiProductCreationItems).Select(t => t.IngredientId);

                var semiProductsIdList = semiProductCreationDto.SemiProductCreations.Select(t => t.IngredientId);

                // When AcceptedBackingDate is false, only average prices and recipes for the
                // consumed ingredients are updated, and this happens before returning. Otherwise
                // the full chain runs later in a separate scope.
                if (!semiProductCreationContainer.AcceptedBackingDate())
                {
                    await _ingredientPriceCalculator.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(relatedIngredientsIdList);
                }
                else
                {
                    // The lambda captures the container entity and the DTO. The steps are awaited
                    // one after another: prices at the target and then the source warehouse, then
                    // averages, then semi-product prices, then order items, and finally order
                    // outcomes.
                    _fireAndForgetService.Execute(async scope =>
                    {
                        var ingredientPriceCalculator = scope.ServiceProvider.GetRequiredService<IIngredientPriceCalculator>();

                        await ingredientPriceCalculator.UpdateIngredientsSelfPrices(semiProductCreationContainer.AcceptedAt.Value, semiProductCreationContainer.ToWarehouseId.Value, semiProductsIdList);
                        await ingredientPriceCalculator.UpdateIngredientsSelfPrices(semiProductCreationContainer.AcceptedAt.Value, semiProductCreationContainer.FromWarehouseId.Value, relatedIngredientsIdList);
                        await ingredientPriceCalculator.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(relatedIngredientsIdList);
                        await ingredientPriceCalculator.UpdateSemiProductSelfPrices(semiProductCreationContainer.AcceptedAt.Value, semiProductCreationContainer.ToWarehouseId.Value, semiProductsIdList);
                        await ingredientPriceCalculator.UpdateSemiProductSelfPrices(semiProductCreationContainer.AcceptedAt.Value, semiProductCreationContainer.FromWarehouseId.Value, relatedIngredientsIdList);

                        var orderOutcomeService = scope.ServiceProvider.GetRequiredService<IOrderOutcomeSelfPriceCalculator>();
                        var productPriceService = scope.ServiceProvider.GetRequiredService<IProductPriceCalculator>();
                        // The DTO's AcceptedDate is the same value that was copied onto the
                        // container's AcceptedAt earlier.
                        await productPriceService.CalculateAndSetProductSelfPriceToOrderItems(semiProductCreationDto.AcceptedDate, semiProductsIdList.Concat(relatedIngredientsIdList));
                        await orderOutcomeService.HandleOrderOutcomes(semiProductCreationDto.AcceptedDate, semiProductsIdList.Concat(relatedIngredientsIdList));
                    });
                }
            }

            return semiProductCreationContainer;
        }

        /// <summary>
        /// Builds the price input for the target warehouse. A creation's cost is the sum of each
        /// item's TotalCount × its self price at the source warehouse as of the accepted date;
        /// items without a price add 0. The unit price is that cost divided by ContainerQuantity ×
        /// yield. For example, 2 × 50 + 1 × 30 = 130, and 2 containers × yield 5 = 10 units, giving
        /// 13 per unit.
        /// </summary>
        private async Task<IngredientIncome> Map(SemiProductContainerDto semiProductCreationDto)
        {
            var ingredientIncome = new IngredientIncome(semiProductCreationDto.Id, semiProductCreationDto.AcceptedDate, semiProductCreationDto.ToWarehouseId, IngredientSelfPriceModelType.Creation);

            foreach (var semiProductCreation in semiProductCreationDto.SemiProductCreations)
            {
                decimal selfPrice = 0;

                foreach (var semiProductCreationItem in semiProductCreation.SemiProductCreationItems)
                {
                    var itemSelfPrice = await _dbContext.GetPreviousIngredientSelfPriceByDate(semiProductCreationDto.AcceptedDate, semiProductCreationItem.IngredientId, semiProductCreationDto.FromWarehouseId);
                    if (itemSelfPrice != null)
                    {
                        selfPrice += semiProductCreationItem.TotalCount * itemSelfPrice.Price;
                    }
                }

                var recipe = await _dbContext.Recipes.FirstOrDefaultAsync(t => t.IngredientId == semiProductCreation.IngredientId);
                // With no recipe the yield here is 1, so the unit count equals ContainerQuantity.
                var portionYield = recipe == null ? 1 : recipe.PortionYield;
                var totalCount = semiProductCreation.ContainerQuantity * portionYield;

                // Creations producing zero or fewer units are left out, which also avoids dividing
                // by zero.
                if (totalCount > 0)
                {
                    ingredientIncome.IngredientIncomeItems.Add(new IngredientIncomeItem(semiProductCreation.Id,
                        semiProductCreation.ContainerQuantity * portionYield,
                        semiProductCreation.IngredientId,
                        selfPrice / totalCount)
                    );
                }
            }

            return ingredientIncome;
        }

        /// <summary>
        /// Fails with a message when the container does not exist or is already cancelled;
        /// otherwise it marks the container cancelled and removes its price rows. Stock is touched
        /// only when the container was accepted.
        /// </summary>
        public async Task<Result<SemiProductCreationContainer>> CancelCreation(int id, int workerId)
        {
            // Creations and their items are loaded eagerly because both the reversal and the
            // recalculation id lists read them.
            var entity = await _dbContext.SemiProductCreationContainers
                .Include(x => x.SemiProductCreationItems)
                .ThenInclude(x => x.SemiProductCreationItems)
                .FirstOrDefaultAsync(x => x.Id == id);

            if (entity == null)
            {
                return Result<SemiProductCreationContainer>.CreateFail("SemiProduct creation doesnt exist");
            }
            
            if (entity.Status == SemiProductCreationStatus.Canceled)
            {
                return Result<SemiProductCreationContainer>.CreateFail("SemiProduct creation already canceled");
            }

            // Kept because Status is overwritten before the decision to trigger recalculation is
            // made.
            var oldState = entity.Status;

            foreach (var item in entity.SemiProductCreationItems)
            {
                var semiProductCreationIngredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, entity.ToWarehouseId.Value);

                if (entity.Status == SemiProductCreationStatus.Accepted)
                {
                    // Removes the output that was added, for example 2 × 5 = 10 units taken out of
                    // the target warehouse.
                    semiProductCreationIngredientWarehouse.Count -= item.ContainerQuantity * item.PortionYield;
                    semiProductCreationIngredientWarehouse.LastUpdated = DateTime.Now;
                    // Items are summed per ingredient, so each source stock row gets one
                    // adjustment per creation; for example, two items of 3 and 4 return 7.
                    var itemsGroupedByIngredient = item.SemiProductCreationItems.GroupBy(x => x.IngredientId);
                    foreach (var ingredinetItem in itemsGroupedByIngredient)
                    {
                        var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(ingredinetItem.Key, entity.FromWarehouseId.Value);
                        ingredientWarehouse.Count += ingredinetItem.Sum(x => x.TotalCount);
                        ingredientWarehouse.LastUpdated = DateTime.Now;
                    }
                }

                // At most one price row is removed per creation: the one recorded for this
                // container, for the produced ingredient, at the target warehouse.
                var ingredientSelfPrice = await _dbContext.IngredientSelfPrices
                    .Where(x => x.ModelType == IngredientSelfPriceModelType.Creation)
                    .Where(x => x.ModelId == entity.Id)
                    .Where(x => x.IngredientId == item.IngredientId && x.WarehouseId == entity.ToWarehouseId.Value)
                    .FirstOrDefaultAsync();

                if (ingredientSelfPrice != null)
                {
                    _dbContext.IngredientSelfPrices.Remove(ingredientSelfPrice);
                }
            }

            entity.WorkerCanceledId = workerId;
            entity.Status = SemiProductCreationStatus.Canceled;
            entity.CanceledAt = DateTime.Now;

            await _dbContext.SaveChangesAsync();

            // Both lists are deferred queries over the loaded entity and are evaluated inside the
            // background callback.
            var semiProductsIdList = entity.SemiProductCreationItems.Select(t => t.IngredientId);
            var relatedIngredientsIdList = entity.SemiProductCreationItems.SelectMany(t => t.SemiProductCreationItems).Select(t => t.IngredientId);

            // A container that was never accepted triggers no recalculation, since its
            // cancellation changed no stock.
            if (oldState == SemiProductCreationStatus.Accepted)
            {
                // Runs the same chain as acceptance, for the cancelled container's accepted date
                // and warehouses, so the prices that depended on it are recomputed.
                _fireAndForgetService.Execute(async scope =>
                    {
                        var orderOutcomeService = scope.ServiceProvider.GetRequiredService<IOrderOutcomeSelfPriceCalculator>();
                        var productSelfPriceService = scope.ServiceProvider.GetRequiredService<IProductPriceCalculator>();
                        var ingredientSelfPriceService = scope.ServiceProvider.GetRequiredService<IIngredientPriceCalculator>();

                        await ingredientSelfPriceService.UpdateIngredientsSelfPrices(entity.AcceptedAt.Value, entity.ToWarehouseId.Value, semiProductsIdList);
                        await ingredientSelfPriceService.UpdateIngredientsSelfPrices(entity.AcceptedAt.Value, entity.FromWarehouseId.Value, relatedIngredientsIdList);
                        await ingredientSelfPriceService.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(relatedIngredientsIdList);
                        await ingredientSelfPriceService.UpdateSemiProductSelfPrices(entity.AcceptedAt.Value, entity.ToWarehouseId.Value, semiProductsIdList);
                        await ingredientSelfPriceService.UpdateSemiProductSelfPrices(entity.AcceptedAt.Value, entity.FromWarehouseId.Value, relatedIngredientsIdList);
                        await productSelfPriceService.CalculateAndSetProductSelfPriceToOrderItems(entity.AcceptedAt.Value, semiProductsIdList.Concat(relatedIngredientsIdList));
                        await orderOutcomeService.HandleOrderOutcomes(entity.AcceptedAt.Value, semiProductsIdList.Concat(relatedIngredientsIdList));
                    }
                );
            }

            return Result<SemiProductCreationContainer>.CreateSuccess(entity);
        }

        /// <summary>
        /// Projects one container into a detail view that includes worker, warehouse and unit
        /// names. Missing workers or unit types become empty strings, and the result is null when
        /// no container has the id.
        /// </summary>
        public Task<SemiProductCreationContainerDetailDto> GetSemiProductDetail(int id)
        {
            return _dbContext.SemiProductCreationContainers
                .Select(x => new SemiProductCreationContainerDetailDto
                {
                    AcceptedAt = x.AcceptedAt.Value,
                    CreatedAt = x.CreatedAt,
                    FromWarehouse = x.FromWarehouse.Title,
                    ToWarehouse = x.ToWarehouse.Title,
                    Status = x.Status,
                    FromWarehouseId = x.FromWarehouseId.Value,
                    ToWarehouseId = x.ToWarehouseId.Value,
                    AcceptedWorkerName = x.AcceptedWorkerId.HasValue ? x.AcceptedWorker.Name : "",
                    CanceledAt = x.CanceledAt,
                    CanceledByWorkerId = x.WorkerCanceledId,
                    CanceledWorkerName = x.WorkerCanceledId.HasValue ? x.WorkerCanceled.Name : "",
                    CreatedWorkerName = x.Worker.Name,
                    Id = x.Id,
                    SemiProductCreations = x.SemiProductCreationItems
                        .Select(f => new SemiProductCreationDetailDto
                        {
                            Id = f.Id,
                            Quantity = f.ContainerQuantity,
                            PortionYield = f.PortionYield,
                            SelfPrice = f.SelfPrice,
                            Ingredient = f.Ingredient.Title,
                            IngredientId = f.IngredientId,
                             UnitType = f.Ingredient.UnitTypeId.HasValue ? f.Ingredient.UnitType.Title : "",
                             Weight = f.Ingredient.WeightPerUnitKg,
                             SemiProductCreationItems = f.SemiProductCreationItems
                                .Select(i => new SemiProductCreationItemDetailDto
                                {
                                    Id = i.Id,
                                    RecipeQuantity = i.RecipeCount,
                                    Ingredient = i.Ingredient.Title,
                                    IngredientId = i.IngredientId,
                                    TotalQuantity = i.TotalCount,
                                    SelfPrice = i.SelfPrice,
                                    UnitType = i.Ingredient.UnitTypeId.HasValue ? i.Ingredient.UnitType.Title : ""
                                })
                                .ToList()
                        })
                        .ToList()
                })
                .FirstOrDefaultAsync(t => t.Id == id);
        }
    }
}
