/*
 * Serves HTTP endpoints for warehouses and for the ingredient stock held in each, all through one
 * injected database context. Warehouses are soft-deleted: a flag is set and the row stays, and the
 * listing and stock-remainder queries filter on that flag. Deletion is refused while undeleted
 * products still reference the warehouse. The feature-gated stock report builds one filtered
 * projection, sums its value, counts it and then pages it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Licensing;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Attributes;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class WarehouseController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;

        public WarehouseController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet("all")]
        public async Task<IEnumerable<Warehouse>> GetAllWarehouses()
        {
            // The IsLocalDesktop filter below runs in memory after this list loads. The result is
            // the undeleted, title-ordered warehouses that also have that flag set.
            var result = await _dbContext.Warehouses.Where(t => !t.IsDeleted).OrderBy(t => t.Title).ToListAsync();

            return result.Where(t => t.IsLocalDesktop);
        }

        [HttpPost]
        public async Task<IActionResult> CreateWarehouse(Warehouse warehouse)
        {
            // A new warehouse always starts active, whatever the request body says.
            warehouse.IsDeleted = false;

            _dbContext.Warehouses.Add(warehouse);

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> UpdateWarehouse(int id, Warehouse warehouse)
        {
            // Only the stored flag is read, so an update can neither delete nor restore a
            // warehouse. If no row has this id, FirstOrDefaultAsync yields false.
            var isDeleted = await _dbContext.Warehouses
                .Where(t => t.Id == id)
                .Select(t => t.IsDeleted)
                .FirstOrDefaultAsync();

            // The route id overrides any id sent in the body.
            warehouse.Id = id;
            warehouse.IsDeleted = isDeleted;

            // Update marks every column modified, so each field of the body is written as sent.
            _dbContext.Warehouses.Update(warehouse);

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteWarehouse(int id)
        {
            var warehouse = await _dbContext.Warehouses.FindAsync(id);

            // Titles of undeleted products stored in this warehouse. Any one of them blocks the
            // delete.
            var hasProducts = await _dbContext.Products
                .Where(t => !t.IsDeleted)
                .Where(t => t.WarehouseId == id)
                .Select(t => t.Title)
                .ToListAsync();

            if (hasProducts.Any())
            {
                // The failure lists at most five titles, comma-joined. With seven blocking
                // products, only the first five are reported.
                return Ok(Result.CreateFail(Constants.WarehouseHaveProducts, string.Join(",", hasProducts.Take(5))));
            }

            // Soft delete: the tracked entity is flagged and saved, and the row is kept.
            warehouse.IsDeleted = true;

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpGet("ingredient")]
        [RequireFeature(Feature.IngredientModule)]
        public async Task<PaginationObjectWithTotal<UnionedWarehousesDto>> GetWarehouseRemainder(int currentPage,
            int pageSize, int categoryId, int warehouseId = 0, string searchingString = null, bool hasLowStock = false,
            bool skipPagination = false)
        {
            // Only stock rows whose warehouse is not deleted are included. Each optional filter
            // below is skipped when its argument is 0, blank or false.
            var ingredientsWarehousesQuery = _dbContext.IngredientWarehouses
                .Where(w => !w.Warehouse.IsDeleted);

            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike is a case-insensitive pattern match, and the surrounding % signs make this
                // a substring search on the ingredient title.
                ingredientsWarehousesQuery = ingredientsWarehousesQuery.Where(x =>
                    EF.Functions.ILike(x.Ingredient.Title, $"%{searchingString}%"));
            }

            if (categoryId != 0)
            {
                ingredientsWarehousesQuery = ingredientsWarehousesQuery.Where(x =>
                    x.Ingredient.IngredientCategoryIngredients.Any(x => x.IngredientCategoryId == categoryId)
                );
            }

            if (hasLowStock)
            {
                // Low stock means a positive limit at or above the count. A limit of 5 with a
                // count of 5 matches, and a limit of 0 never does.
                ingredientsWarehousesQuery = ingredientsWarehousesQuery
                    .Where(x => x.Ingredient.MinRemainderLimit > 0)
                    .Where(x => x.Ingredient.MinRemainderLimit >= x.Count);
            }

            if (warehouseId != 0)
            {
                ingredientsWarehousesQuery = ingredientsWarehousesQuery.Where(x => x.WarehouseId == warehouseId);
            }

            // IngredientType 0 maps to IngredientWarehouse and any other value to Ingredient.
            // SelfPrice is the latest-dated price for this ingredient and warehouse, or 0 when
            // none exists.
            var query = ingredientsWarehousesQuery
                .Select(x => new UnionedWarehousesDto
                {
                    Id = x.Id,
                    ItemId = x.IngredientId,
                    Title = x.Ingredient.Title,
                    LastUpdatedAt = x.LastUpdated,
                    Remainder = x.Count,
                    LowStock = x.Ingredient.MinRemainderLimit > 0 && x.Ingredient.MinRemainderLimit >= x.Count,
                    WarehouseType = x.Ingredient.IngredientType == 0
                        ? WarehouseType.IngredientWarehouse
                        : WarehouseType.Ingredient,
                    UnitType = _dbContext.UnitTypes.FirstOrDefault(f => f.Id == x.Ingredient.UnitTypeId).Title,
                    SelfPrice = _dbContext.IngredientSelfPrices
                        .Any(f => f.IngredientId == x.IngredientId && f.WarehouseId == x.WarehouseId)
                        ? _dbContext.IngredientSelfPrices
                            .OrderByDescending(f => f.Date)
                            .FirstOrDefault(z => z.IngredientId == x.IngredientId && z.WarehouseId == x.WarehouseId)
                            .Price
                        : 0m,
                    WarehouseTitle = x.Warehouse.Title,
                    WarehouseId = x.Warehouse.Id,
                    RemainderGross = x.Count * x.Ingredient.WeightPerUnitKg
                });

            // The total covers every filtered row with a positive remainder before paging, so it
            // is the same on every page. A remainder of 10 at a price of 2.5 adds 25.
            var totalSum = await query.Where(f => f.Remainder > 0).SumAsync(t => t.Remainder * t.SelfPrice);

            query = query
                .OrderBy(x => x.WarehouseTitle).ThenBy(t => t.Title)
                .AsNoTracking();

            // Counted before Skip/Take, so ItemsCount is the number of matching rows, not the page
            // size.
            var count = await query.CountAsync();

            if (!skipPagination)
            {
                // Pages are 1-based: page 3 with a size of 20 skips 40 rows.
                query = query
                    .Skip((currentPage - 1) * pageSize)
                    .Take(pageSize);
            }

            return new PaginationObjectWithTotal<UnionedWarehousesDto>
            {
                ItemsCount = count,
                Items = await query.ToListAsync(),
                Total = totalSum
            };
        }

        /// <summary>
        /// Without a warehouse in the route (the inventory sheet), the stock of every warehouse.
        /// </summary>
        [HttpGet("{warehouseId}/current-remainder")]
        [HttpGet("current-remainder")]
        [RequireFeature(Feature.IngredientModule)]
        public async Task<IEnumerable<IngredienWarehouseCountDto>> GetWarehouseAndCurrentCount(int warehouseId)
        {
            // On the route without an id, warehouseId binds to 0, and the condition then matches
            // every warehouse. This query does not filter on the warehouse's deleted flag.
            var result = await _dbContext.IngredientWarehouses.Where(x => warehouseId == 0 || x.WarehouseId == warehouseId)
                .Select(x => new IngredienWarehouseCountDto()
                {
                    Count = x.Count,
                    Ingredient = new IngredientDto()
                    {
                        Id = x.Ingredient.Id,
                        Title = x.Ingredient.Title,
                        UnitType = x.Ingredient.UnitType
                    },
                    WarehouseId = x.WarehouseId.Value
                })
                .ToListAsync();

            return result;
        }
    }
}
