/*
 * Recomputes the stored self price of order outcome lines created on or after a given date for
 * chosen ingredients. Each line takes the ingredient's previous self price for its warehouse and
 * time from a context lookup, and all changes are saved together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Services.Price;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services.Price
{
    public class OrderOutcomeSelfPriceCalculator : IOrderOutcomeSelfPriceCalculator
    {
        private readonly TelviDorDbContext _dbContext;

        public OrderOutcomeSelfPriceCalculator(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// The date is an inclusive lower bound on the outcome's Created, and an empty ingredient
        /// list matches no lines.
        /// </summary>
        public async Task HandleOrderOutcomes(DateTime date, IEnumerable<int> ingredientsIdList)
        {
            // Lines without a warehouse are skipped.
            var itemsList = await _dbContext.OrderOutComeItems.Where(t => t.OrderOutCome.Created >= date)
                .Where(s => ingredientsIdList.Contains(s.IngredientId))
                .Where(s => s.WarehouseId != null)
                .Select(t => new {t.OrderOutCome.Created, t.Id, t.IngredientId, WarehouseId = t.WarehouseId.Value})
                .ToListAsync();

            foreach (var outcomeItem in itemsList)
            {
                // The lookup uses the line's own Created. It runs one query
                // per line.
                var ingredientPrice =
                    await _dbContext.GetPreviousIngredientSelfPriceByDate(outcomeItem.Created, outcomeItem.IngredientId,
                        outcomeItem.WarehouseId);

                // With no earlier price found, the line keeps its current SelfPrice.
                if (ingredientPrice is null)
                    continue;

                // This stub holds only the key and the new price, and flagging just SelfPrice
                // makes the save write that one column without loading the row.
                var item = new OrderOutComeItem {Id = outcomeItem.Id, SelfPrice = ingredientPrice.Price};

                _dbContext.Entry(item).Property(t => t.SelfPrice).IsModified = true;
            }

            // One save covers every flagged line.
            await _dbContext.SaveChangesAsync();
        }
    }
}
