/*
 * Computes weighted-average cost prices for ingredients when stock arrives, producing one
 * IngredientSelfPrice per ingredient for the income's timestamp. CreateNewIngredientSelfPrice
 * checks the application setting and finds or creates the warehouse rows for ingredients with a
 * positive count. It then takes a back-dated path or a same-day path, depending on whether the
 * income is dated before today. Both paths blend the stock on hand before the income, priced at
 * the earlier record, with the incoming quantity at its purchase price, then save through the
 * shared DbContext. UpdateIngredinetsSelfPrices recomputes stored root records after a given date,
 * in date order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Services.DateTimeProvider;
using TelviDor.WebApi.Services.Price.Models;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Services.Price
{
    /// <summary>
    /// Both public entry points read the first ApplicationSetting row and return without work when
    /// automatic self-price calculation is switched off.
    /// </summary>
    public class IngredientSelfPriceCalculator : IIngredientPriceCalculator
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IDateTimeService _dateTimeService;


        public IngredientSelfPriceCalculator(TelviDorDbContext dbContext, IDateTimeService dateTimeService)
        {
            _dbContext = dbContext;
            _dateTimeService = dateTimeService;
        }

        public async Task<IEnumerable<IngredientSelfPrice>> CreateNewIngredientSelfPrice(IngredientIncome ingredientIncome)
        {
            var setting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            if (!setting.AutoCalculateProductSelfPrice)
            {
                return Enumerable.Empty<IngredientSelfPrice>();
            }
            
            // Only items with a positive count pick warehouses, so an ingredient listed only with
            // zero or negative counts gets no price record; this deferred query is enumerated
            // again inside GetRelatedWarehouses.
            var relatedIngredientIds =
                ingredientIncome.IngredientIncomeItems.Where(x => x.Count > 0)
                    .Select(x => x.IngredientId);

            var warehouses = await GetRelatedWarehouses(relatedIngredientIds);

            // IncomeBackDate decides the path: an income from an earlier calendar day needs later
            // stock movements undone before averaging.
            if (IncomeBackDate(ingredientIncome.CreatedAt))
            {
                var incomes = await CreateNewIngredientSelfPriceBackDating(ingredientIncome, warehouses);
                return incomes;
            }

            var newIngredientSelfPrice = await CreateNewIngredientSelfPriceNow(ingredientIncome, warehouses);
            return newIngredientSelfPrice;
        }

        /*
         The function calculates the self price of an ingredient.
         Self price should be updated after an income event.
         Previous days have influence on today. It means, changes in income or outcome (order) will change
         the self price of previous date.
         */
        private async Task<IEnumerable<IngredientSelfPrice>> CreateNewIngredientSelfPriceBackDating(IngredientIncome incomeDto,
            List<Warehouse> warehouses)
        {
            var orderOutComeItems = await _dbContext.OrderOutComeItems
                .Where(x => x.OrderOutCome.Created >= incomeDto.CreatedAt)
                .Where(x => !x.OrderOutCome.Order.IsCanceled)
                .ToListAsync();

            var ingredientSelfPrices = new List<IngredientSelfPrice>();

            foreach (var warehouse in warehouses)
            {
                var incomeItemsCount = await GetIncomeItemCoutByIngredientGreaterThan(incomeDto.CreatedAt, warehouse.IngredientId);
                double outcomeItemsCount = await GetOutcomeItemCoutByIngredientGreaterThan(incomeDto.CreatedAt, warehouse.IngredientId);
                
                // Reconstructs the stock at the income date by undoing later movements: for
                // example, 10 in the warehouse, 4 consumed since and 6 received since gives 10 + 4
                // - 6 = 8.
                decimal remainderOnBeginning = warehouse.Count + (decimal)outcomeItemsCount - incomeItemsCount;
                decimal currentIncomeCount = incomeDto.IngredientIncomeItems.Where(x => x.IngredientId == warehouse.IngredientId)
                    .Sum(x => x.Count);


                // A null result means there is no price to start from, so a new record dated at
                // the income is created with the entity's default price and added to the result at
                // once.
                var currentSelfPrice = await _dbContext.GetPreviousIngredientSelfPriceByDate(incomeDto.CreatedAt, warehouse.IngredientId);
                if (currentSelfPrice == null)
                {
                    currentSelfPrice = new IngredientSelfPrice
                    {
                        Date = incomeDto.CreatedAt,
                        IngredientId = warehouse.IngredientId,
                    };
                    ingredientSelfPrices.Add(currentSelfPrice);
                    // With a debugger attached, execution pauses when no earlier price exists but
                    // stock was already on hand, since that stock then enters the average at the
                    // default price.
                    if (remainderOnBeginning != 0 && Debugger.IsAttached)
                    {
                        Debugger.Break();
                    }
                }

                // Negative reconstructed stock is clamped to zero so it does not pull the average;
                // for example, -3 becomes 0 and the result equals the income price.
                remainderOnBeginning = remainderOnBeginning < 0 ? 0 : remainderOnBeginning;
                var selfPriceOnBeginning = currentSelfPrice.Price;
                // The purchase price comes from the first item for this ingredient, while the
                // quantity sums every item for it.
                var selfPriceOfIncome = incomeDto.IngredientIncomeItems.First(x => x.IngredientId == warehouse.IngredientId)
                    .Price;

                // Weighted average of old stock and new income: 8 units at 5 plus 2 units at 10
                // gives (40 + 20) / 10 = 6.
                var selfPrice =
                    (remainderOnBeginning * selfPriceOnBeginning + currentIncomeCount * selfPriceOfIncome) /
                    (remainderOnBeginning + currentIncomeCount);

                // A record dated exactly at the income is updated in place rather than duplicated;
                // the Any check keeps a record created just above from being listed twice.
                if (currentSelfPrice.Date == incomeDto.CreatedAt)
                {
                    currentSelfPrice.Price = selfPrice;
                    if (!ingredientSelfPrices.Any(x => x.IngredientId == warehouse.IngredientId))
                    {
                        ingredientSelfPrices.Add(currentSelfPrice);
                    }
                }
                else
                {
                    // Records created with new are never added to the context here, so the save
                    // below writes only entities the context already tracks; the returned list
                    // carries the new ones to the caller.
                    ingredientSelfPrices.Add(new IngredientSelfPrice
                    {
                        Date = incomeDto.CreatedAt,
                        IngredientId = warehouse.IngredientId,
                        Price = selfPrice,
                    });
                }
            }

            await _dbContext.SaveChangesAsync();
            return ingredientSelfPrices;
        }

        /// <summary>
        /// Same-day path: the current warehouse count stands for the stock before the income, with
        /// no correction for later incomes or outcomes.
        /// </summary>
        private async Task<IEnumerable<IngredientSelfPrice>> CreateNewIngredientSelfPriceNow(IngredientIncome ingredientIncome,
            List<Warehouse> warehouses)
        {
            var ingredientSelfPrices = new List<IngredientSelfPrice>();

            foreach (var warehouse in warehouses)
            {
                var currentSelfPrice = await
                    _dbContext.GetPreviousIngredientSelfPriceByDate(ingredientIncome.CreatedAt, warehouse.IngredientId);

                var warehouseCount = warehouse.Count;
                if (currentSelfPrice == null)
                {
                    currentSelfPrice = new IngredientSelfPrice
                    {
                        Date = ingredientIncome.CreatedAt,
                        IngredientId = warehouse.IngredientId,
                    };
                    ingredientSelfPrices.Add(currentSelfPrice);
                }

                // Clamping to zero here keeps negative stock from skewing the average, as in the
                // back-dated path.
                warehouseCount = warehouseCount < 0 ? 0 : warehouseCount;
                var selfPriceOnBeginning = currentSelfPrice.Price;
                var selfPriceOfIncome = ingredientIncome.IngredientIncomeItems.Where(x => x.IngredientId == warehouse.IngredientId)
                    .First().Price;
                
                var incomeCount = ingredientIncome.IngredientIncomeItems.Where(x => x.IngredientId == warehouse.IngredientId)
                    .Sum(x => x.Count);

                // Example: 4 units on hand at 3 plus 6 incoming at 8 gives (12 + 48) / 10 = 5.
                var selfPrice =
                    (warehouseCount * selfPriceOnBeginning + incomeCount * selfPriceOfIncome) /
                    (incomeCount + warehouseCount);

                if (currentSelfPrice.Date == ingredientIncome.CreatedAt)
                {
                    currentSelfPrice.Price = selfPrice;
                    if (!ingredientSelfPrices.Any(x => x.IngredientId == warehouse.IngredientId))
                    {
                        ingredientSelfPrices.Add(currentSelfPrice);
                    }
                }
                else
                {
                    ingredientSelfPrices.Add(new IngredientSelfPrice
                    {
                        Date = ingredientIncome.CreatedAt,
                        IngredientId = warehouse.IngredientId,
                        Price = selfPrice,
                    });
                }
            }

            await _dbContext.SaveChangesAsync();

            return ingredientSelfPrices;
        }


        /// <summary>
        /// Recomputes every Root record dated strictly after fromDate, ascending by date, so each
        /// record's earlier price is computed before it in the same pass.
        /// </summary>
        public async Task UpdateIngredinetsSelfPrices(DateTime fromDate)
        {
            var setting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            if (!setting.AutoCalculateProductSelfPrice)
            {
                return;
            }
            
            var ingredientSelfPrices = await _dbContext.IngredientSelfPrices
                .Where(x => x.Date > fromDate)
                .Where(x => x.ModelType == ModelType.Root)
                .OrderBy(x => x.Date)
                .ToListAsync();


            foreach (var ingredientSelfPrice in ingredientSelfPrices)
            {
                var warehouse = await _dbContext.Warehouses.FirstOrDefaultAsync(x => x.IngredientId == ingredientSelfPrice.IngredientId);
                var incomeItemsCount = await _dbContext.IncomeItems
                    .Where(x => x.Income.Created >= ingredientSelfPrice.Date)
                    .Where(x => !x.Income.IsDeleted)
                    .Where(x => x.IngredientId == ingredientSelfPrice.IngredientId)
                    .SumAsync(x => x.Count);

                decimal outcomeItemsCount = (decimal)await _dbContext.OrderOutComeItems
                    .Where(x => x.OrderOutCome.Created >= ingredientSelfPrice.Date)
                    .Where(x => x.IngredientId == ingredientSelfPrice.IngredientId)
                    .SumAsync(x => x.TotalConsumeCount);

                // Stock just before this record's date: the current count, plus everything
                // consumed since, minus everything received since, both counted from the record's
                // date inclusive.
                decimal countOnFromDate = warehouse.Count + outcomeItemsCount - incomeItemsCount;

                // Quantity of the income that produced this record, matched through ModelId to the
                // income's Id.
                decimal countOnToDate = await _dbContext.IncomeItems
                    .Where(x => !x.Income.IsDeleted)
                    .Where(x => x.Income.Id == ingredientSelfPrice.ModelId)
                    .Where(x => x.IngredientId == ingredientSelfPrice.IngredientId)
                    .SumAsync(x => x.Count);

                // If there is no earlier record for the ingredient, this is null and the earlier
                // price is taken as zero.
                var ingredientSelfPriceOnFromDate = await _dbContext.IngredientSelfPrices
                    .Where(x => x.Date < ingredientSelfPrice.Date)
                    .Where(x => x.Id != ingredientSelfPrice.Id)
                    .Where(x => x.IngredientId == ingredientSelfPrice.IngredientId)
                    .OrderByDescending(x => x.Date)
                    .FirstOrDefaultAsync();

                // Purchase price of the first non-deleted income item for this ingredient created
                // exactly at the record's timestamp.
                var selfPriceOnToDate = await _dbContext.IncomeItems
                    .Where(x => !x.Income.IsDeleted)
                    .Where(x => x.Income.Created == ingredientSelfPrice.Date)
                    .Where(x => x.IngredientId == ingredientSelfPrice.IngredientId)
                    .Select(x => x.Price)
                    .FirstOrDefaultAsync();
                
                if (countOnFromDate < 0)
                    countOnFromDate = 0;
                
                // Same weighted average as on creation: 5 units at 4 plus 5 at 6 gives (20 + 30) /
                // 10 = 5.
                ingredientSelfPrice.Price = (countOnFromDate * (ingredientSelfPriceOnFromDate?.Price ?? 0) + countOnToDate * selfPriceOnToDate) /
                                            (countOnFromDate + countOnToDate);
                // Marking the entity Modified makes the single save after the loop write every
                // recomputed price.
                _dbContext.Entry(ingredientSelfPrice).State = EntityState.Modified;
            }

            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// True only when the income lies in the past on an earlier calendar day: 09:00 today, with
        /// now at 15:00, gives false; 23:00 yesterday gives true; any future time gives false.
        /// </summary>
        private bool IncomeBackDate(DateTime incomeDate)
        {
            if (_dateTimeService.Now > incomeDate)
                return !(_dateTimeService.Now.Date == incomeDate.Date);

            return false;
        }

        /// <summary>
        /// Loads the warehouses for the given ingredients and creates any missing one through the
        /// context extension, so the callers get a warehouse for each requested ingredient; the Any
        /// check keeps a repeated id from adding its warehouse twice.
        /// </summary>
        private async Task<List<Warehouse>> GetRelatedWarehouses(IEnumerable<int> ingredientsIds)
        {
            var warehouses = await _dbContext.Warehouses.Where(x => ingredientsIds.Any(f => x.IngredientId == f))
                .ToListAsync();

            foreach (var id in ingredientsIds)
            {
                if (!warehouses.Any(x => x.IngredientId == id))
                {
                    var warehouse = await _dbContext.CreateIngredientWarehouseIfNotExist(id);
                    warehouses.Add(warehouse);
                }
            }

            return warehouses;
        }


        /// <summary>
        /// Sums the quantities of non-deleted incomes created at or after the given moment,
        /// including incomes dated exactly at it.
        /// </summary>
        private async Task<decimal> GetIncomeItemCoutByIngredientGreaterThan(DateTime greaterThan, int ingredientId)
        {
            var sum = await _dbContext.IncomeItems.Where(x => x.Income.Created >= greaterThan)
                .Where(x => !x.Income.IsDeleted)
                .Where(x => x.IngredientId == ingredientId)
                .SumAsync(x => x.Count);

            return sum;
        }

        /// <summary>
        /// Sums TotalConsumeCount of outcome items created at or after the given moment; the result
        /// is a double, which the back-dated caller converts to decimal.
        /// </summary>
        private async Task<double> GetOutcomeItemCoutByIngredientGreaterThan(DateTime greaterThan, int ingredientId)
        {
            var sum = await _dbContext.OrderOutComeItems.Where(x => x.OrderOutCome.Created >= greaterThan)
                .Where(x => x.IngredientId == ingredientId)
                .SumAsync(x => x.TotalConsumeCount);

            return sum;
        }
    }
}
