/*
 * Records ingredient write-offs against per-warehouse stock, lists them by date with paging, and
 * cancels them. Create and WriteoffByProduct reject non-positive quantities. They subtract from an
 * ingredient-warehouse Count, add IngredientWriteoff rows, and persist everything with a single
 * SaveChangesAsync at the end. A stock shortage returns BadRequest before that save. Stock rows
 * come from GetOrCreateIngredientWarehouse on the context. In the by-product path, per-ingredient
 * quantities, warehouses and prices come from the consumption service. Cancel reverses a
 * successful write-off by adding its count back to the same ingredient-warehouse row.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Licensing;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Attributes;
using TelviDor.WebApi.Extenstions;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    [RequireFeature(Feature.Inventory)]
    public class IngredientWriteoffController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IIngredientConsumptionService _ingredientConsumptionService;

        public IngredientWriteoffController(TelviDorDbContext dbContext,
            IIngredientConsumptionService ingredientConsumptionService)
        {
            _dbContext = dbContext;
            _ingredientConsumptionService = ingredientConsumptionService;
        }


        [HttpGet]
        public async Task<PaginationObject<IngredientWriteoffDto>> GetInventories(int currentPage, int pageSize, DateTime from, DateTime to)
        {
            // Only the date part of WriteoffAt is compared, so any time in from or to matters. If
            // to is 18:00, a write-off at 09:00 that day is kept because its date (midnight) is
            // not after to. If from is 18:00, its whole day is dropped because midnight is earlier
            // than from.
            var query = _dbContext.IngredientWriteoffs.Where(x=>x.WriteoffAt.Date >= from && x.WriteoffAt.Date <= to).Select(x =>
                new IngredientWriteoffDto
                {
                    WriteoffAt = x.WriteoffAt,
                    Id = x.Id,
                    Ingredient = new IngredientDto { Id = x.Ingredient.Id, IngredientType = x.Ingredient.IngredientType, Title = x.Ingredient.Title, UnitType = x.Ingredient.UnitType },
                    WorkerId = x.WorkerId,
                    WorkerName = x.Worker.Name,
                    WriteoffCount = x.WriteoffCount,
                    Comment = x.Comment,
                    Status = x.Status,
                    SelfPrice = x.IngredientSelfPrice,
                    WarehouseId = x.WarehouseId.Value,
                    WarehouseTitle = x.Warehouse.Title
                });

            var result = new PaginationObject<IngredientWriteoffDto>();
            // Counted on the unpaged query, so ItemsCount is the total number of matches, not the
            // page size.
            result.ItemsCount = await query.CountAsync();

            // Pages are 1-based: currentPage 3 with pageSize 20 skips 40 rows and returns rows 41
            // to 60, newest first.
            result.Items = await query
                .OrderByDescending(x => x.WriteoffAt)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();

            return result;
        }

        [HttpPost]
        public async Task<IActionResult> Create(IngredientWriteoffDto ingredientWriteoffDto)
        {
            // Zero and negative counts are rejected before any stock lookup.
            if (ingredientWriteoffDto.WriteoffCount <= 0)
                return BadRequest(TelviDor.Shared.Responses.Result.Fail);

            var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(ingredientWriteoffDto.Ingredient.Id,
                ingredientWriteoffDto.WarehouseId);

            // A count equal to the stock passes and leaves zero. With 5 in stock, 5 is accepted
            // and 6 is refused.
            if (ingredientWriteoffDto.WriteoffCount > ingredientWarehouse.Count)
            {
                return BadRequest(TelviDor.Shared.Responses.Result.CreateFail(Constants.QuantityDoesntEnougthToWriteoff));
            }

            // The price in effect now is stored on the write-off; when none is found, 0 is
            // recorded.
            var ingredientSelfPrice = await _dbContext.GetCurrentIngredientSelfPrice(
                ingredientWriteoffDto.Ingredient.Id,
                ingredientWriteoffDto.WarehouseId);
            // The write-off is marked successful at once; the time is server local time and the
            // worker comes from the request header.
            var IngredientWriteoff = new IngredientWriteoff
            {
                Comment = ingredientWriteoffDto.Comment,
                WriteoffAt = DateTime.Now,
                WorkerId = GetWorkerIdFromRequestHeader(),
                IngredientId = ingredientWriteoffDto.Ingredient.Id,
                WriteoffCount = ingredientWriteoffDto.WriteoffCount,
                Status = WriteoffStatus.Successfuly,
                IngredientSelfPrice = ingredientSelfPrice == null ? 0 : ingredientSelfPrice.Price,
                WarehouseId = ingredientWriteoffDto.WarehouseId
            };

            // Nothing is written until SaveChangesAsync below, which persists the stock decrement
            // and the new row together.
            ingredientWarehouse.Count -= IngredientWriteoff.WriteoffCount;
            ingredientWarehouse.LastUpdated = DateTime.Now;
            _dbContext.IngredientWriteoffs.Add(IngredientWriteoff);

            await _dbContext.SaveChangesAsync();
            return Ok(TelviDor.Shared.Responses.Result.Success);
        }

        [HttpPost("by-product")]
        public async Task<IActionResult> WriteoffByProduct(WriteoffByProductRequest writeoffByProductRequest)
        {
            if (writeoffByProductRequest.Quantity <= 0)
                return BadRequest(TelviDor.Shared.Responses.Result.Fail);

            // The service expands the product quantity into consumption items, each with its own
            // ingredient, warehouse, quantity and self-price.
            var consumptionInfoList = await _ingredientConsumptionService.GenerateConsumptionByProductId(
                writeoffByProductRequest.ProductId,
                writeoffByProductRequest.Quantity);
            var idsOfWarehouses = consumptionInfoList.Select(t => t.WarehouseId).Distinct().ToArray();
            var idsOfIngredients = consumptionInfoList.Select(t => t.IngredientId).Distinct().ToArray();
            // Matching ingredient ids and warehouse ids separately loads the cross product. For
            // items (1, A) and (2, B), a stored row (1, B) is loaded too, so the exact pair is
            // picked in the loop.
            var warehouseIngredients = await _dbContext.IngredientWarehouses
                .Where(x => idsOfIngredients.Contains(x.IngredientId)
                    && idsOfWarehouses.Contains(x.WarehouseId.Value))
                .ToListAsync();

            foreach (var item in consumptionInfoList)
            {
                var ingredientWarehouse = warehouseIngredients
                    .FirstOrDefault(t => t.IngredientId == item.IngredientId && t.WarehouseId == item.WarehouseId);
                // A pair not preloaded is fetched or created and added to the local list, so a
                // later item for the same pair reuses it and sees the reduced count.
                if (ingredientWarehouse == null)
                {
                    ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, item.WarehouseId);
                    warehouseIngredients.Add(ingredientWarehouse);
                }

                var writeoff = new IngredientWriteoff
                {
                    Comment = writeoffByProductRequest.Comment,
                    WriteoffAt = DateTime.Now,
                    WorkerId = GetWorkerIdFromRequestHeader(),
                    IngredientId = item.IngredientId,
                    WriteoffCount = item.Quantity,
                    Status = WriteoffStatus.Successfuly,
                    IngredientSelfPrice = item.SelfPrice,
                    WarehouseId = item.WarehouseId
                };
                _dbContext.IngredientWriteoffs.Add(writeoff);
                // Items for the same pair subtract cumulatively from the one row, so the shortage
                // test sees their combined quantity.
                ingredientWarehouse.Count -= item.Quantity;
                // Checked after subtracting, so an item equal to the remaining stock leaves 0 and
                // passes. Returning here skips the final SaveChangesAsync, so none of this loop's
                // write-offs or stock reductions are saved by it.
                if (ingredientWarehouse.Count < 0)
                {
                    // Only the title is read, for the error message; when no ingredient row
                    // matches, the title passed is null.
                    var ingredient = await _dbContext.Ingredients
                        .Select(t => new
                        {
                            Title = t.Title,
                            Id = t.Id
                        })
                        .FirstOrDefaultAsync(t => t.Id == ingredientWarehouse.IngredientId);
                    return BadRequest(TelviDor.Shared.Responses.Result.CreateFail(Constants.QuantityDoesntEnougthToWriteoff,
                        ingredient?.Title));
                }
            }
            // All write-offs and stock changes of the request are saved together.
            await _dbContext.SaveChangesAsync();
            return Ok(TelviDor.Shared.Responses.Result.Success);
        }

        [HttpPut("{id}/cancel")]
        public async Task<IActionResult> Cancel(int id)
        {
            var workerId = Request.GetWorkerId();
            var writeoff = await _dbContext.IngredientWriteoffs
                .FirstOrDefaultAsync(x => x.Id == id);

            if (writeoff == null)
            {
                return NotFound();
            }

            // Canceled and Waiting write-offs are refused, so stock is never restored twice for
            // one write-off.
            if (writeoff.Status == WriteoffStatus.Canceled || writeoff.Status == WriteoffStatus.Waiting)
            {
                return BadRequest();
            }

            var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(
                writeoff.IngredientId,
                writeoff.WarehouseId.Value);

            // The full written-off count is added back to the same ingredient-warehouse pair, with
            // no upper bound check.
            ingredientWarehouse.Count += writeoff.WriteoffCount;
            ingredientWarehouse.LastUpdated = DateTime.Now;
            // The cancel time, status and canceling worker are recorded on the write-off and saved
            // with the stock change.
            writeoff.CanceledAt = DateTime.Now;
            writeoff.Status = WriteoffStatus.Canceled;
            writeoff.WorkerCanceledId = workerId;
            await _dbContext.SaveChangesAsync();
            return Ok(TelviDor.Shared.Responses.Result.Success);
        }
    }
}
