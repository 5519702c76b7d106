/*
 * Maintains per-warehouse weighted-average self-prices for ingredients and pushes average prices
 * through recipes to semi-products and products. CreateNewIngredientSelfPrice takes the
 * ingredients of an income document, makes sure each has a stock row, and blends the price of the
 * stock held at the income date with the incoming price. For a back-dated income, that stock is
 * first rebuilt by reversing every movement since that date. UpdateIngredientsSelfPrices replays
 * stored price records after a date in date order, and UpdateSemiProductSelfPrices sends that
 * replay to the warehouses receiving affected semi-products.
 * UpdateIngredientsAverageSelfPriceAndRelatedRecipes sets AverageSelfPrice and walks dependent
 * recipes recursively, sharing a visited set and a set of changed products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Common;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services.Price;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services.Price
{
    public class IngredientPriceCalculator: IIngredientPriceCalculator
    {
        /// <summary>
        /// A single context serves every method, so changes tracked in one helper are written by
        /// another method's SaveChangesAsync. For example, the SelfPrice values marked in
        /// ReCalculateSemiProductCreationItemSelfPrice are written by the save at the end of
        /// UpdateIngredientsSelfPrices.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly IDateTimeService _dateTimeService;
        private readonly ILogger<IngredientPriceCalculator> _logger;

        public IngredientPriceCalculator(TelviDorDbContext dbContext, IDateTimeService dateTimeService, ILogger<IngredientPriceCalculator> logger)
        {
            _dbContext = dbContext;
            _dateTimeService = dateTimeService;
            _logger = logger;
        }

        /// <summary>
        /// Returns the new or updated price records. It calls SaveChangesAsync only through
        /// GetRelatedWarehouses, before any price is computed. Ingredients are chosen only from
        /// lines with Count &gt; 0, but each price uses every line of that ingredient.
        /// </summary>
        public async Task<IEnumerable<IngredientSelfPrice>> CreateNewIngredientSelfPrice(IngredientIncome ingredientIncome)
        {
            // This is a deferred query, and GetRelatedWarehouses enumerates it twice. An
            // ingredient listed on several lines gets a single stock row, because missing rows are
            // added only once.
            var incomeIngredients = ingredientIncome
                    .IngredientIncomeItems
                    .Where(x => x.Count > 0)
                    .Select(x => x.IngredientId);
            var ingredientWarehouses = await GetRelatedWarehouses(incomeIngredients, ingredientIncome.WarehouseId);
            
            // Example: with now on 10 Jan at 09:00, an income dated 9 Jan at 23:00 takes the
            // back-dating path. An income dated 10 Jan at 08:00, or any future date, takes the
            // current-stock path.
            if (IncomeBackDate(ingredientIncome.CreatedAt))
            {
                return await CreateNewIngredientSelfPriceBackDating(ingredientIncome, ingredientWarehouses);
            }

            return await CreateNewIngredientSelfPriceNow(ingredientIncome, ingredientWarehouses);
        }
        
        /// <summary>
        /// Rebuilds each ingredient's stock as it stood at the income date by undoing all movements
        /// recorded from that date onward. It then blends that stock's price with the incoming
        /// lines.
        /// </summary>
        private async Task<IEnumerable<IngredientSelfPrice>> CreateNewIngredientSelfPriceBackDating(IngredientIncome ingredientIncome, List<IngredientWarehouse> ingredientWarehouses)
        {
            // Сюда будут складываться все созданные ингредиенты за сессию
            var ingredientSelfPrices = new List<IngredientSelfPrice>();            
            
            // Вычитаем из текущего остатка все вчерашние приходы
            // Добавляем все вчерашние списания и все вчерашние заказы 
            // Вычитаем сегодняшние приходы
            foreach (var ingredientWarehouse in ingredientWarehouses) 
            {
                // Each helper sums movements from the income date inclusive for this ingredient
                // and warehouse. WarehouseId.Value assumes the stock row has a warehouse, which
                // GetRelatedWarehouses filtered or created it with.
                var incomeItemsCount = await GetIngredientIncomeItemsCountFromDate(ingredientIncome.CreatedAt, ingredientWarehouse.IngredientId, ingredientWarehouse.WarehouseId.Value);
     
                var orderOutcomeItemsCount = await GetIngredientOutcomeItemsCountFromDate(ingredientIncome.CreatedAt, ingredientWarehouse.IngredientId, ingredientWarehouse.WarehouseId.Value);
                var totalWriteOffCount = await GetWriteoffIngredientFromDate(ingredientIncome.CreatedAt, ingredientWarehouse.IngredientId, ingredientWarehouse.WarehouseId.Value);
                var totalProducedSemiProductCreation = await GetProducedSemiProductsIngredientsCountFromDate(ingredientIncome.CreatedAt, ingredientWarehouse.IngredientId, ingredientWarehouse.WarehouseId.Value);
                var spentIngredientsCountProducedForSemiProductCreation = await GetSpentIngredientsCountProducedForSemiProductFromDate(ingredientIncome.CreatedAt, ingredientWarehouse.IngredientId,
                    ingredientWarehouse.WarehouseId.Value);
                
                // Outflows since the date are added back and inflows are taken away. Example:
                // stock 10, orders 3, write-offs 1, spent on semi-products 2, incomes 5, produced
                // 0 gives 10 + 3 + 1 + 2 − 5 = 11.
                var remainderOnBeginning = ingredientWarehouse.Count +
                                           orderOutcomeItemsCount + totalWriteOffCount + spentIngredientsCountProducedForSemiProductCreation -
                                           (incomeItemsCount + totalProducedSemiProductCreation);

                // Sums every line of this ingredient in the document, not only the positive lines
                // used to pick ingredients. The same sum is the divisor of the incoming price
                // below.
                var currentIncomeCount = ingredientIncome
                    .IngredientIncomeItems
                    .Where(x => x.IngredientId == ingredientWarehouse.IngredientId)
                    .Sum(x => x.Count);

                var ingredientSelfPrice = await _dbContext
                    .GetPreviousIngredientSelfPriceByDate(ingredientIncome.CreatedAt, ingredientWarehouse.IngredientId, ingredientIncome.WarehouseId);

                // With no earlier record, a priceless record tied to this document is added to the
                // result. Its Id of 0 makes the old stock weightless on the next lines. Its
                // ModelType and ModelId then match the document, so only its Price is filled in
                // and it is not added a second time.
                if (ingredientSelfPrice == null)
                {
                    ingredientSelfPrice = new IngredientSelfPrice()
                    {
                        Date = ingredientIncome.CreatedAt,
                        IngredientId = ingredientWarehouse.IngredientId,
                        ModelType = ingredientIncome.ModelType,
                        WarehouseId = ingredientIncome.WarehouseId,
                        ModelId = ingredientIncome.Id,
                    };
                    ingredientSelfPrices.Add(ingredientSelfPrice);
                }

                // A negative rebuilt stock is treated as empty, so it cannot pull the average
                // below the incoming price or flip its sign.
                remainderOnBeginning = Math.Max(remainderOnBeginning, 0);
                // A record with Id 0 has no saved price history, so the old stock gets no weight.
                // The result is then simply the incoming average.
                remainderOnBeginning = ingredientSelfPrice.Id == 0 ? 0 : remainderOnBeginning;
                
                var currentIngredientSelfPrice = ingredientSelfPrice.Price;
                // The incoming price is the count-weighted average over every income line of this
                // ingredient, matching the count above.
                var cameIngredientSelfPrice = currentIncomeCount == 0 ? 0 : ingredientIncome.IngredientIncomeItems
                    .Where(x => x.IngredientId == ingredientWarehouse.IngredientId)
                    .Sum(x => x.Count * x.Price) / currentIncomeCount;

                // Quantity-weighted blend. Example: 11 units at 100 plus 5 units at 130 gives
                // (1100 + 650) / 16 = 109.375.
                var newSelfPrice = ((remainderOnBeginning * currentIngredientSelfPrice) + (currentIncomeCount * cameIngredientSelfPrice)) /
                                   (remainderOnBeginning + currentIncomeCount);

                // The found record was made by this same document, so its price is overwritten
                // instead of adding a second record for one document.
                if (ingredientSelfPrice.ModelType == ingredientIncome.ModelType && ingredientSelfPrice.ModelId == ingredientIncome.Id)
                {
                    // Такое может быть только в том случае если модели, id совпадают, если совпадают дата и модель то нужно делать только обновление
                    ingredientSelfPrice.Price = newSelfPrice;

                    // Keeps at most one result entry per ingredient when the placeholder was
                    // already added above.
                    if (!ingredientSelfPrices.Any(x => x.IngredientId == ingredientWarehouse.IngredientId))
                    {
                        ingredientSelfPrices.Add(ingredientSelfPrice);   
                    }
                }
                else
                {
                    // Otherwise the earlier record is left unchanged, and a new record dated at
                    // the income is returned beside it.
                    var newSelfPricedIngredient = new IngredientSelfPrice
                    {
                        Date = ingredientIncome.CreatedAt,
                        IngredientId = ingredientWarehouse.IngredientId,
                        Price = newSelfPrice,
                        ModelType = ingredientIncome.ModelType,
                        WarehouseId = ingredientIncome.WarehouseId,
                        ModelId = ingredientIncome.Id,
                    };
                    
                    ingredientSelfPrices.Add(newSelfPricedIngredient);  
                }
            }

            return ingredientSelfPrices;
        }

        /// <summary>
        /// Same blend as the back-dating path, except that the current stock count is used as the
        /// stock the income joins. No later movements exist to reverse when the income falls on
        /// today.
        /// </summary>
        private async Task<IEnumerable<IngredientSelfPrice>> CreateNewIngredientSelfPriceNow(IngredientIncome ingredientIncome, List<IngredientWarehouse> ingredientWarehouses)
        {
            // Сюда будут складываться все созданные ингредиенты за сессию
            var ingredientSelfPrices = new List<IngredientSelfPrice>();

            foreach (var ingredientWarehouse in ingredientWarehouses)
            {
                var ingredientSelfPrice = await _dbContext
                    .GetPreviousIngredientSelfPriceByDate(ingredientIncome.CreatedAt, ingredientWarehouse.IngredientId, ingredientIncome.WarehouseId);
                
                // This is the count loaded or created by GetRelatedWarehouses before this loop.
                var remainderOnBeginning = ingredientWarehouse.Count;

                if (ingredientSelfPrice == null)
                {
                    ingredientSelfPrice = new IngredientSelfPrice()
                    {
                        Date = ingredientIncome.CreatedAt,
                        IngredientId = ingredientWarehouse.IngredientId,
                        ModelType = ingredientIncome.ModelType,
                        WarehouseId = ingredientIncome.WarehouseId,
                        ModelId = ingredientIncome.Id,
                    };
                    ingredientSelfPrices.Add(ingredientSelfPrice);
                }

                remainderOnBeginning = Math.Max(0, remainderOnBeginning);
                // As in the back-dating path, a record with no Id contributes no prior quantity. A
                // first income for an ingredient therefore sets its price to the incoming average.
                remainderOnBeginning = ingredientSelfPrice.Id == 0 ? 0 : remainderOnBeginning;
                
                var currentIngredientSelfPrice = ingredientSelfPrice.Price;
                var currentIncomeCount = ingredientIncome
                    .IngredientIncomeItems
                    .Where(x => x.IngredientId == ingredientWarehouse.IngredientId)
                    .Sum(x => x.Count);
                var cameIngredientSelfPrice = currentIncomeCount == 0 ? 0 : ingredientIncome.IngredientIncomeItems
                    .Where(x => x.IngredientId == ingredientWarehouse.IngredientId)
                    .Sum(x => x.Count * x.Price) / currentIncomeCount;

                // Example: 4 units at 50 plus 6 units at 80 gives (200 + 480) / 10 = 68.
                var newSelfPrice = ((remainderOnBeginning * currentIngredientSelfPrice) + (currentIncomeCount * cameIngredientSelfPrice)) /
                                   (currentIncomeCount + remainderOnBeginning);

                // A matching document means the record came from this income, so the price is
                // updated in place. Any other record produces a new one.
                if (ingredientSelfPrice.ModelType == ingredientIncome.ModelType && ingredientSelfPrice.ModelId == ingredientIncome.Id)
                {
                    ingredientSelfPrice.Price = newSelfPrice;

                    if (!ingredientSelfPrices.Any(x => x.IngredientId == ingredientWarehouse.IngredientId))
                    {
                        ingredientSelfPrices.Add(ingredientSelfPrice);   
                    }
                }
                else
                {
                    var newSelfPricedIngredient = new IngredientSelfPrice
                    {
                        Date = ingredientIncome.CreatedAt,
                        IngredientId = ingredientWarehouse.IngredientId,
                        Price = newSelfPrice,
                        ModelType = ingredientIncome.ModelType,
                        WarehouseId = ingredientIncome.WarehouseId,
                        ModelId = ingredientIncome.Id,
                    };
                    
                    ingredientSelfPrices.Add(newSelfPricedIngredient);   
                }
            }

            return ingredientSelfPrices;
        }

        /// <summary>
        /// Finds produced semi-product batches accepted since fromDate that were taken from this
        /// warehouse and consume any listed ingredient. Each distinct pair of produced ingredient
        /// and destination warehouse is recalculated once. Example: two batches of the same
        /// semi-product sent to warehouse 3 result in one call.
        /// </summary>
        public async Task UpdateSemiProductSelfPrices(DateTime fromDate, int warehouseId, IEnumerable<int> ingredientsIdList)
        {
            var semiProducts = await _dbContext.SemiProductCreations
                .Where(x => x.SemiProductCreationContainer.Status == SemiProductCreationStatus.Produced)
                .Where(x => x.SemiProductCreationContainer.AcceptedAt >= fromDate)
                .Where(x => x.SemiProductCreationContainer.FromWarehouseId == warehouseId)
                .Where(x => x.SemiProductCreationItems.Any(s => ingredientsIdList.Contains(s.IngredientId)))
                .GroupBy(x => new { x.IngredientId, x.SemiProductCreationContainer.ToWarehouseId.Value })
                .Select(x => new { x.Key.IngredientId, WarehouseId = x.Key.Value })
                .ToListAsync();

            foreach (var semiProduct in semiProducts)
            {
                // Each call saves its own changes, so pairs handled before a failing pair stay
                // saved.
                await UpdateIngredientsSelfPrices(fromDate, semiProduct.WarehouseId, new[] { semiProduct.IngredientId });
            }
        }
        
        /// <summary>
        /// Recalculates every price record strictly after fromDate for the listed ingredients,
        /// oldest first. The records are tracked, so a later record's previous-price lookup
        /// resolves to the instance already updated in this loop. The new prices thereby chain
        /// forward before the single save at the end.
        /// </summary>
        public async Task UpdateIngredientsSelfPrices(DateTime fromDate, int warehouseId, IEnumerable<int> ingredientsIdList)
        {
            var ingredientSelfPrices = await _dbContext.IngredientSelfPrices
                .Where(x => x.Date > fromDate && x.WarehouseId == warehouseId)
                .Where(x => ingredientsIdList.Contains(x.IngredientId))
                .OrderBy(x => x.Date)
                .ToListAsync();

            foreach(var ingredientSelfPrice in ingredientSelfPrices)
            {
                // Stock row for the record's ingredient and warehouse. It is the starting point
                // for rebuilding stock at the record's date.
                var ingredientWarehouse = await _dbContext.IngredientWarehouses
                    .FirstOrDefaultAsync(x => x.IngredientId == ingredientSelfPrice.IngredientId && x.WarehouseId == ingredientSelfPrice.WarehouseId);
                var incomeItemsCount = await GetIngredientIncomeItemsCountFromDate(ingredientSelfPrice.Date, ingredientSelfPrice.IngredientId, ingredientSelfPrice.WarehouseId.Value);

                var orderOutcomeItemsCount = await GetIngredientOutcomeItemsCountFromDate(ingredientSelfPrice.Date, ingredientWarehouse.IngredientId,
                    ingredientWarehouse.WarehouseId.Value);
                var totalWriteOffCount =
                    await GetWriteoffIngredientFromDate(ingredientSelfPrice.Date, ingredientWarehouse.IngredientId, ingredientWarehouse.WarehouseId.Value);
                
                var totalProducedSemiProductCreation = await GetProducedSemiProductsIngredientsCountFromDate(ingredientSelfPrice.Date, ingredientWarehouse.IngredientId, ingredientWarehouse.WarehouseId.Value);
                var spentIngredientsCountProducedForSemiProductCreation = await GetSpentIngredientsCountProducedForSemiProductFromDate(ingredientSelfPrice.Date, ingredientWarehouse.IngredientId,
                    ingredientWarehouse.WarehouseId.Value);
                
                // Same rebuilding as the back-dating path, taken from this record's date instead
                // of an income date.
                var remainderOnBeginning = ingredientWarehouse.Count + orderOutcomeItemsCount + totalWriteOffCount + 
                                           spentIngredientsCountProducedForSemiProductCreation -
                                           (incomeItemsCount + totalProducedSemiProductCreation);

                decimal countOnToDate;
                decimal priceOnCurrentDate;

                // The quantity and price brought in by the record's own document depend on its
                // type. Any type other than Income or SemiProductCreation throws ArgumentException
                // before the final save.
                if (ingredientSelfPrice.ModelType == IngredientSelfPriceModelType.Income)
                {
                    countOnToDate = await CalculateIngredientIncomeItemFromIncomeCount(ingredientSelfPrice.IngredientId, ingredientSelfPrice.ModelId);
                    // Count-weighted average price of the accepted income lines of this document
                    // and ingredient. A zero quantity yields 0 instead of dividing.
                    priceOnCurrentDate = countOnToDate == 0 ? 0 : await _dbContext.IncomeItems.Where(x => x.Income.IncomeStatus == IncomeStatus.Accepted)
                        .Where(x=> x.Income.Id == ingredientSelfPrice.ModelId)
                        .Where(x => x.IngredientId == ingredientSelfPrice.IngredientId)
                        .SumAsync(x => x.IncomedQuantity * x.Price) / countOnToDate;
                }
                else if (ingredientSelfPrice.ModelType == IngredientSelfPriceModelType.SemiProductCreation)
                {
                    countOnToDate = await CalculateIngredientIncomeItemFromSemiProductCount(ingredientSelfPrice.IngredientId, ingredientSelfPrice.ModelId);
                    // Recomputes the batch cost from its components and also marks the batch and
                    // its items for update.
                    priceOnCurrentDate = await ReCalculateSemiProductCreationItemSelfPrice(ingredientSelfPrice);
                }
                else
                {
                    throw new ArgumentException($"Невозможно обновить себестоимость из за того что текущая создана при помощи перемещения id={ingredientSelfPrice.Id}");
                }
                
                // The latest record strictly before this one's date, excluding this record itself,
                // gives the price the rebuilt stock held.
                var previousIngredientSelfPrice = await GetPreviousIngredientSelfPrice(ingredientSelfPrice.Date, ingredientSelfPrice.Id, ingredientSelfPrice.IngredientId, ingredientSelfPrice.WarehouseId.Value);

                if (previousIngredientSelfPrice == null)
                {
                    // With no earlier record, a blank record supplies its default Price as the
                    // prior price.
                    previousIngredientSelfPrice = new IngredientSelfPrice();
                }

                remainderOnBeginning = remainderOnBeginning < 0 ? 0 : remainderOnBeginning;
                // A zero remainder together with a zero document quantity keeps the previous price.
                var totalCountOnDate = remainderOnBeginning + countOnToDate;
                // Example: 0 remaining and 0 brought in keeps the prior price. 4 remaining at 50
                // plus 6 brought in at 80 gives 68.
                ingredientSelfPrice.Price = totalCountOnDate == 0
                    ? previousIngredientSelfPrice.Price
                    : ((remainderOnBeginning * previousIngredientSelfPrice.Price) + (countOnToDate * priceOnCurrentDate)) / totalCountOnDate;
                // Marked explicitly so the recomputed Price is written at the final save.
                _dbContext.Entry(ingredientSelfPrice).State = EntityState.Modified;
            }

            await _dbContext.SaveChangesAsync();
        }

        private bool IncomeBackDate(DateTime incomeDate)
        {
            // True only when the income lies in the past and on a different calendar day from now.
            // Now is read twice, so a call made exactly at midnight can compare two different
            // days.
            return _dateTimeService.Now > incomeDate && _dateTimeService.Now.Date != incomeDate.Date; 
        }
        
        /// <summary>
        /// Получить все ингредиенты по ид, если ингредиента нет то создать
        /// </summary>
        /// <param name="ingredientsIds">Ингредиенты для получения</param>
        /// <param name="warehouseId">Склад по которым идут поиски</param>
        /// <returns>Ингредиенты, с нужным складом</returns>
        private async Task<List<IngredientWarehouse>> GetRelatedWarehouses(IEnumerable<int> ingredientsIds, int warehouseId)
        {
            // Stock rows for the given ingredients in one warehouse. Missing rows come from
            // GetOrCreateIngredientWarehouse, and the save persists any rows created there. The
            // save runs even when no row was missing.
            var ingredientWarehouses = await _dbContext.IngredientWarehouses
                .Where(x => ingredientsIds.Any(f => x.IngredientId == f))
                .Where(x => x.WarehouseId == warehouseId)
                .ToListAsync();

            foreach(var id in ingredientsIds)
            {
                if (!ingredientWarehouses.Any(x => x.IngredientId == id))
                {
                    var newIngredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(id, warehouseId);
                    ingredientWarehouses.Add(newIngredientWarehouse);
                }
            }

            await _dbContext.SaveChangesAsync();
                
            return ingredientWarehouses;
        }

        // ПРИХОДЫ

        /// <summary>
        /// Получить количество ингредиента в приходах с определенной даты (в другом случае используется для вычисления факта)
        /// </summary>
        private async Task<decimal> GetIngredientIncomeItemsCountFromDate(DateTime fromDate, int ingredientId, int warehouseId)
        {
            // Sums the quantities received by accepted incomes created on or after fromDate, so a
            // movement stamped exactly at fromDate counts as later.
            var ingredientsCountOnIncome = await _dbContext.IncomeItems
                .Where(x =>
                    x.Income.Created >= fromDate &&
                    x.Income.IncomeStatus == IncomeStatus.Accepted &&
                    x.IngredientId == ingredientId &&
                    x.Income.WarehouseId == warehouseId)
                .SumAsync(x => x.IncomedQuantity);
        
            return ingredientsCountOnIncome;
        }
        
        /// <summary>
        /// Получить количество ингредиента в расходах с определенной даты (в другом случае используется для вычисления факта)
        /// </summary>
        private async Task<decimal> GetSpentIngredientsCountProducedForSemiProductFromDate(DateTime fromDate, int ingredientId, int warehouseId)
        {
            // Sums the raw ingredient quantities consumed by produced batches taken from this
            // warehouse and accepted on or after fromDate.
            var spentIngredientsCountProducedForSemiProduct = await _dbContext
                .SemiProductCreationItems
                .Where(x => x.SemiProductCreation.SemiProductCreationContainer.AcceptedAt >= fromDate && 
                            x.SemiProductCreation.SemiProductCreationContainer.Status == SemiProductCreationStatus.Produced)
                .Where(x => x.IngredientId == ingredientId && x.SemiProductCreation.SemiProductCreationContainer.FromWarehouseId == warehouseId)
                .SumAsync(x => x.TotalCount);
        
            return spentIngredientsCountProducedForSemiProduct;
        }

        /// <summary>
        /// Получить количество ингредиента в приходах с определенной даты (в другом случае используется для вычисления факта)
        /// </summary>
        private async Task<decimal> GetProducedSemiProductsIngredientsCountFromDate(DateTime fromDate, int ingredientId, int warehouseId)
        {
            // Produced quantity is containers times yield per container. Example: 3 containers
            // with a yield of 2.5 each add 7.5 to the destination warehouse.
            var ingredientsCountOnIncome = await _dbContext.SemiProductCreations
                .Where(x =>
                    x.SemiProductCreationContainer.AcceptedAt >= fromDate &&
                    x.SemiProductCreationContainer.Status == SemiProductCreationStatus.Produced)
                .Where(x => x.IngredientId == ingredientId && x.SemiProductCreationContainer.ToWarehouseId == warehouseId)
                .SumAsync(x => x.ContainerQuantity * x.PortionYield);
        
            return ingredientsCountOnIncome;
        }

        /// <summary>
        /// Получить количество ингредиента в заказах с определенной даты (в другом случае используется для вычисления факта)
        /// </summary>
        private async Task<decimal> GetIngredientOutcomeItemsCountFromDate(DateTime fromDate, int ingredientId, int warehouseId)
        {
            // Sums order consumption for this ingredient and warehouse from fromDate inclusive. No
            // status filter is applied here.
            var ingredientsCountOnIncome = await _dbContext.OrderOutComeItems
                .Where(x => x.OrderOutCome.Created >= fromDate)
                .Where(x => x.IngredientId == ingredientId && x.WarehouseId == warehouseId)
                .SumAsync(x => x.TotalConsumeCount);
        
            return ingredientsCountOnIncome;
        }
        
        /// <summary>
        /// Получить количество ингредиента в списаниях с определенной даты (в другом случае используется для вычисления факта)
        /// </summary>
        private async Task<decimal> GetWriteoffIngredientFromDate(DateTime fromDate, int ingredientId, int warehouseId)
        {
            // Only write-offs in the Writedoff status count, from fromDate inclusive.
            var ingredientsCountOnIncome = await _dbContext.IngredientWriteoffs
                .Where(x => x.Status == WriteoffStatus.Writedoff)
                .Where(x => x.WriteoffAt >= fromDate)
                .Where(x => x.IngredientId == ingredientId && x.WarehouseId == warehouseId)
                .SumAsync(x => x.WriteoffCount);
        
            return ingredientsCountOnIncome;
        }
        
        /// <summary>
        /// Returns null when no earlier record exists for this ingredient and warehouse. The caller
        /// then substitutes a blank record.
        /// </summary>
        private async Task<IngredientSelfPrice> GetPreviousIngredientSelfPrice(DateTime date, int notMeId, int ingredientId, int warehouseId)
        {
            return await _dbContext.IngredientSelfPrices
                .Where(x => x.Date < date)
                .Where(x => x.Id != notMeId)
                .Where(x => x.IngredientId == ingredientId && x.WarehouseId == warehouseId)
                .OrderByDescending(x => x.Date)
                .FirstOrDefaultAsync();
        }
        
        /// <summary>
        /// Total accepted quantity of one ingredient in the income document modelId.
        /// </summary>
        private Task<decimal> CalculateIngredientIncomeItemFromIncomeCount(int ingredientId, int modelId)
        {
            return _dbContext.IncomeItems
                .Where(x => x.Income.IncomeStatus == IncomeStatus.Accepted)
                .Where(x=> x.Income.Id == modelId)
                .Where(x => x.IngredientId == ingredientId)
                .SumAsync(x => x.IncomedQuantity);
        }
        
        /// <summary>
        /// Produced quantity of one ingredient in the semi-product batch container modelId. It uses
        /// the same containers × yield rule as GetProducedSemiProductsIngredientsCountFromDate.
        /// </summary>
        private Task<decimal> CalculateIngredientIncomeItemFromSemiProductCount(int ingredientId, int modelId)
        {
            return _dbContext.SemiProductCreations
                .Where(x => x.SemiProductCreationContainer.Status == SemiProductCreationStatus.Produced)
                .Where(x=> x.SemiProductCreationContainer.Id == modelId)
                .Where(x => x.IngredientId == ingredientId)
                .SumAsync(x => x.ContainerQuantity * x.PortionYield);
        }
        
        /// <summary>
        /// Recosts one batch. Each component is priced by the record as of the price record's date,
        /// looked up in that record's warehouse, with 0 when none exists. The total is then divided
        /// by the produced quantity. Example: components 2 × 10 and 1 × 30 give 50, and 5
        /// containers × yield 1 gives a unit price of 10.
        /// </summary>
        private async Task<decimal> ReCalculateSemiProductCreationItemSelfPrice(IngredientSelfPrice ingredientSelfPrice)
        {
            var ingredientCreation = await _dbContext.SemiProductCreations
                .Where(x => x.SemiProductCreationContainer.Id == ingredientSelfPrice.ModelId)
                .Where(x => x.IngredientId == ingredientSelfPrice.IngredientId)
                .Include(x => x.SemiProductCreationItems)
                .AsNoTracking()
                .FirstOrDefaultAsync();

            decimal selfPrice = 0;
            foreach (var item in ingredientCreation.SemiProductCreationItems)
            {
                var priceOnDate = await _dbContext
                    .GetPreviousIngredientSelfPriceByDate(ingredientSelfPrice.Date, item.IngredientId, ingredientSelfPrice.WarehouseId.Value);
                // A component with no price record contributes zero cost but still counts in
                // nothing else, so the batch price comes out lower.
                decimal recalculatedPrice = priceOnDate == null ? 0 : priceOnDate.Price;

                selfPrice += (item.TotalCount * recalculatedPrice);
                item.SelfPrice = recalculatedPrice;
                // The batch was loaded without tracking, so only SelfPrice is flagged through its
                // entry. The caller's save then writes that column.
                _dbContext.Entry(item).Property(t => t.SelfPrice).IsModified = true;
            }

            var quantity = ingredientCreation.ContainerQuantity * ingredientCreation.PortionYield;
            // A zero produced quantity gives a price of 0 instead of dividing by zero.
            var newSelfPrice = quantity == decimal.Zero ? 0 : selfPrice / quantity;
            ingredientCreation.SelfPrice = newSelfPrice;
            _dbContext.Entry(ingredientCreation).Property(t => t.SelfPrice).IsModified = true;
            
            return newSelfPrice;
        }  

        /// <summary>
        /// Обновление средней себестоимости ингредиента по всей среднней цене
        /// </summary>
        public async Task UpdateIngredientsAverageSelfPriceAndRelatedRecipes(IEnumerable<int> ingredientsIdList)
        {
            // Sets AverageSelfPrice for each listed ingredient from the context's average-price
            // dictionary, using 0 when an ingredient has no entry. It saves, then walks the
            // recipes that use each ingredient.
            var ingredients = await _dbContext
                .Ingredients
                .Where(f => ingredientsIdList.Contains(f.Id))
                .ToListAsync();

            var ingredientAvgPriceDictionary = await _dbContext.GetAverageIngredientPricesAsync(ingredientsIdList);

            foreach (var ingredient in ingredients)
            {
                if (!ingredientAvgPriceDictionary.TryGetValue(ingredient.Id, out var avgPrice))
                {
                    avgPrice = 0;
                }

                ingredient.AverageSelfPrice = avgPrice;
            }

            await _dbContext.SaveChangesAsync();

            // Shared across all starting ingredients, so an ingredient reached along several paths
            // is recalculated only once.
            var processedSemiProducts = new HashSet<int>();
            // Collects every product whose SelfPrice was set during the walk. RecalculateCombo
            // runs once afterwards with this set.
            var selfPriceChangedProducts = new HashSet<int>();

            foreach (var ingredient in ingredients)
            {
                await RecalculateDependentRecipes(ingredient.Id, 
                    processedSemiProducts,
                    selfPriceChangedProducts);
            }

            if (selfPriceChangedProducts.Any())
            {
                await _dbContext.RecalculateCombo(selfPriceChangedProducts);
            }
        }

        /// <summary>
        /// Recursive walk over the recipes that contain an ingredient. The id is marked as visited
        /// before any work, which stops repeats and cycles. Both sets must be passed in, since
        /// Contains is called on them directly.
        /// </summary>
        private async Task RecalculateDependentRecipes(int ingredientIdAsRecipeItem,
            HashSet<int> processedSemiProducts = null, 
            HashSet<int> selfPriceChangedProducts = null)
        {
            if (processedSemiProducts.Contains(ingredientIdAsRecipeItem)) 
            {
                return;
            }

            processedSemiProducts.Add(ingredientIdAsRecipeItem);

            var recipes = await _dbContext.GetEntityRecipeWithAverageSelfPrices(ingredientIdAsRecipeItem);
            // если выход продукции = 0, то мы не делим
            foreach (var recipe in recipes.Where(t => t.PortionYield > 0))
            {
                Ingredient ingredient = null;
                Product product = null;
                // Recipe unit cost is the quantity-weighted average prices divided by the yield.
                // Example: 0.2 × 50 + 0.5 × 20 = 20, and a yield of 4 gives 5.
                decimal avgPrice = recipe.IngredientAvgPrices
                    .Sum(item => item.Quantity * item.AveragePrice) / recipe.PortionYield;

                if (recipe.IngredientId != null)
                {
                    // IgnoreQueryFilters lets soft-deleted semi-products be found. Their price is
                    // then left unchanged.
                    ingredient = await _dbContext.Ingredients.IgnoreQueryFilters().FirstOrDefaultAsync(x => x.Id == recipe.IngredientId);
                    if (!ingredient.IsDeleted)
                    {
                        ingredient.AverageSelfPrice = avgPrice;
                    }
                }

                if (recipe.ProductId != null)
                {
                    product = await _dbContext.Products.FindAsync(recipe.ProductId);
                    if (product.SelfPrice != avgPrice)
                    {
                        _logger.LogInformation("Себестоимость продукта {ProductName} изменилась с {OldPrice} на {NewPrice}",
                            product.Title, product.SelfPrice, avgPrice);
                    }

                    // SelfPrice is assigned and the product recorded even when the value is
                    // unchanged. Only a change is logged.
                    product.SelfPrice = avgPrice;
                    if (!selfPriceChangedProducts.Contains(product.Id))
                    {
                        selfPriceChangedProducts.Add(product.Id);
                    }

                }

                // Saving before recursing means the new average is already stored when the next
                // level's recipes are loaded.
                await _dbContext.SaveChangesAsync();

                if (recipe.ProductId == null)
                {
                    // Only recipes without a product go one level deeper, so product prices end
                    // the chain.
                    await RecalculateDependentRecipes(recipe.GetId(), processedSemiProducts, selfPriceChangedProducts);
                }
            }
        }

        /// <summary>
        /// Recomputes one semi-product's AverageSelfPrice from its recipe items. A yield of zero or
        /// less returns early to avoid dividing by zero.
        /// </summary>
        public async Task CalculateSemiProductAverageSelfPriceWhenRecipeCreatedOrUpdated(IRecipe recipe)
        {
            // нельзя, будет деление на ноль
            if (recipe.PortionYield <= 0)
            {
                return;
            }

            
            var ingredientsIdsNotExistYet = recipe.RecipeItems
                .Select(t => t.IngredientId)
                .ToArray();

            // An ingredient missing from the returned dictionary is priced at 0 below.
            var avgPrices = await _dbContext.GetAverageIngredientPricesAsync(ingredientsIdsNotExistYet);

            var ingredient = await _dbContext.Ingredients.FindAsync(recipe.IngredientId);

            decimal averageSelfPrice = 0;
            foreach (var recipeItem in recipe.RecipeItems)
            {
                if (!avgPrices.TryGetValue(recipeItem.IngredientId, out var avgPrice))
                {
                    avgPrice = 0;
                }

                // Each item contributes its price times its share of the yield. Example: 2 at 10
                // and 1 at 30 with a yield of 5 gives 10 × 0.4 + 30 × 0.2 = 10.
                averageSelfPrice += avgPrice * (recipeItem.QuantityInPackaging / recipe.PortionYield);
            }

            ingredient.AverageSelfPrice = averageSelfPrice;
            await _dbContext.SaveChangesAsync();
        }
    }
}
