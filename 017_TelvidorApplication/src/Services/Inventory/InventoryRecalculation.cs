/*
 * Keeps completed inventory write-offs consistent after a stock income or movement is created or
 * canceled. Each public entry point loads the income or movement as an IngredientIncome, which
 * holds its date, warehouse and per-ingredient counts, and passes it to Recalculate with a flag
 * saying whether to add or subtract. Recalculate finds completed write-offs created on or after
 * that date that share an ingredient with it. It then shifts each matching item's warehouse count,
 * recomputes the write-off count and self price, and saves everything in one SaveChangesAsync call
 * on the shared DbContext.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services.Inventory;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services.Inventory
{
    public class InventoryRecalculation : IInventoryRecalculation
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<InventoryRecalculation> _logger;

        public InventoryRecalculation(TelviDorDbContext dbContext, ILogger<InventoryRecalculation> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        /// <summary>
        /// Only this path passes true, so only a created income adds its counts to later
        /// write-offs.
        /// </summary>
        public async Task RecalucateWhenIncomeCreated(int incomeId)
        {
            var ingredientIncome = await GetIngredientIncomeByIncomeId(incomeId);

            await Recalculate(ingredientIncome, true);
        }

        public async Task RecalculateWhenIncomeCanceled(int incomeId)
        {
            var ingredientIncome = await GetIngredientIncomeByIncomeId(incomeId);

            await Recalculate(ingredientIncome, false);
        }

        /// <summary>
        /// Both movement entry points pass false, so a movement's counts are subtracted whether it
        /// was created or canceled.
        /// </summary>
        public async Task RecalculateWhenMovementCanceled(int movementId)
        {
            var ingredientIncome = await GetIngredientIncomeByMovementId(movementId);

            await Recalculate(ingredientIncome, false);
        }

        public async Task RecalucateWhenMovementCreated(int incomeId)
        {
            var ingredientIncome = await GetIngredientIncomeByMovementId(incomeId);

            await Recalculate(ingredientIncome, false);
        }

        private async Task Recalculate(IngredientIncome ingredientIncome, bool whenCreated)
        {
            // Ingredient ids of the document, used inside the query below to keep only write-off
            // items for those ingredients.
            var relatedIngredientIdList = ingredientIncome.IngredientIncomeItems.Select(x => x.IngredientId);

            // The join yields one row per matching item, so grouping by Id and CreatedAt reduces
            // this to one entry per write-off. CreatedAt is kept because the price lookup below
            // needs it.
            var inventoryWriteoffIdList = await _dbContext.InventoryWriteoffs
                .Join(_dbContext.InventoryWriteoffItems,
                    inv => inv.Id,
                    invItem => invItem.InventoryWriteoffId,
                    (inv, invItem) => new { inv, invItem })
                .Where(x => x.inv.CreatedAt >= ingredientIncome.CreatedAt)
                .Where(x => x.inv.InventoryStatus == InventoryStatus.Completed)
                .Where(x => relatedIngredientIdList.Any(f => f == x.invItem.IngredientId))
                .OrderBy(x => x.inv.CreatedAt)
                .GroupBy(x => new { Id = x.inv.Id, CreatedAt = x.inv.CreatedAt }, x => x.inv)
                .Select(gr => gr.Key)
                .ToListAsync();

            foreach (var inventoryWriteoffId in inventoryWriteoffIdList)
            {
                // Loads every item of the write-off, including ingredients the document does not
                // contain; those are skipped below.
                var inventoryWriteoffItems = await _dbContext.InventoryWriteoffItems
                    .Where(x => x.InventoryWriteoffId == inventoryWriteoffId.Id)
                    .ToListAsync();

                foreach (var item in inventoryWriteoffItems)
                {
                    var relatedIncomeItem = ingredientIncome.IngredientIncomeItems.FirstOrDefault(x => x.IngredientId == item.IngredientId);

                    if (relatedIncomeItem == null)
                    {
                        continue;
                    }

                    // Self price for this ingredient in the document's warehouse as of the
                    // write-off's creation time; a null result becomes a price of 0.
                    var ingredientSelfPrice = await _dbContext
                        .GetPreviousIngredientSelfPriceByDate(inventoryWriteoffId.CreatedAt, item.IngredientId, ingredientIncome.WarehouseId);

                    // Example: a warehouse count of 10 with an income item of 4 becomes 14 when
                    // created and 6 when canceled; with an actual count of 12, the write-off count
                    // becomes -2 or 6.
                    if (whenCreated)
                    {
                        item.WarehouseCount += relatedIncomeItem.Count;
                    }
                    else
                    {
                        item.WarehouseCount -= relatedIncomeItem.Count;
                    }
                    var closingPrice = ingredientSelfPrice?.Price ?? 0;

                    // Logs the old price before the overwrite below replaces it.
                    _logger.LogInformation("from {0} to {1} ingredientId={2} inventory recalculation", item.IngredientSelfPrice, closingPrice, item.IngredientId);

                    item.WriteoffCount = item.ActualCount - item.WarehouseCount;
                    item.IngredientSelfPrice = closingPrice;
                    // Marks the whole entity as modified so it is written on save.
                    _dbContext.Entry(item).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
            }

            // A single save writes all changed items from every affected write-off together.
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Maps an income to IngredientIncome using its Created date, its warehouse and each item's
        /// incomed quantity; resolves to null when no income has the id.
        /// </summary>
        private Task<IngredientIncome> GetIngredientIncomeByIncomeId(int incomeId)
        {
            return _dbContext.Incomes
                .Where(x => x.Id == incomeId)
                .Select(x => new IngredientIncome(
                    x.Id,
                    x.Created,
                    x.WarehouseId.Value,
                    IngredientSelfPriceModelType.CreatedDateBased,
                    x.IncomeItems.Select(f => new IngredientIncomeItem()
                    {
                        Id = f.Id,
                        Count = f.IncomedQuantity,
                        IngredientId = f.IngredientId,
                        Price = f.Price
                    })
                        .ToList()
                ))
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Maps a movement using AcceptedAt as its date, FromWarehouseId as its warehouse and each
        /// item's total quantity as its count.
        /// </summary>
        private Task<IngredientIncome> GetIngredientIncomeByMovementId(int movementId)
        {
            return _dbContext.Movements
                .Where(x => x.Id == movementId)
                .Select(x => new IngredientIncome(
                    x.Id,
                    x.AcceptedAt.Value,
                    x.FromWarehouseId.Value,
                    IngredientSelfPriceModelType.CreatedDateBased,
                    x.MovementItems.Select(f => new IngredientIncomeItem()
                    {
                        Id = f.Id,
                        Count = f.TotalQuantity,
                        IngredientId = f.IngredientId,
                        Price = f.Price
                    })
                        .ToList()
                ))
                .FirstOrDefaultAsync();
        }
    }
}
