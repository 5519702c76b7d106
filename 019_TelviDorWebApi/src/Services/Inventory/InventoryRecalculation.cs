/*
 * Corrects stock counts on inventory write-off items after an income is created or deleted. Both
 * public methods call Recalculate, and its flag picks whether to add or subtract. Recalculate
 * loads the income with its items and finds the non-deleted write-offs dated at or after the
 * income that share one of its ingredients. It then shifts each matching write-off item's
 * WarehouseCount by the income item's Count and recomputes WriteoffCount. All changes are saved
 * together in one SaveChangesAsync call.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Inventory
{
    public class InventoryRecalculation : IInventoryRecalculation
    {
        private readonly TelviDorDbContext _dbContext;

        public InventoryRecalculation(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task RecalucateWhenIncomeCreated(int incomeId)
        {
            await Recalculate(incomeId, true);
        }

        public async Task RecalculateWhenIncomeDeleted(int incomeId)
        {
            await Recalculate(incomeId, false);
        }

        private async Task Recalculate(int incomeId, bool whenCreated)
        {
            // The income must exist, because an unknown id leaves income null and the next line
            // throws.
            Income income = await _dbContext.Incomes.Include(x => x.IncomeItems).FirstOrDefaultAsync(x => x.Id == incomeId);
            var relatedIngredientIdList = income.IncomeItems.Select(x => x.IngredientId);

            // The join gives one row per matching write-off item, and grouping by write-off id
            // reduces these to one id per write-off.
            var inventoryWriteoffsIds = (await _dbContext.InventoryWriteoffs.Join(_dbContext.InventoryWriteoffItems, inv => inv.Id, invItem => invItem.InventoryWriteoffId, (inv, invItem) => new { inv, invItem })
                .Where(h => h.inv.CreatedAt >= income.Created && !h.inv.IsDeleted).Where(h => relatedIngredientIdList.Any(f => f == h.invItem.IngredientId)).OrderBy(h => h.inv.CreatedAt).GroupBy(gr => gr.inv.Id, h => h.inv).Select(gr => gr.Key).ToListAsync());

            foreach (var inventoryWriteoffId in inventoryWriteoffsIds)
            {
                var inventoryWriteoffItems = await _dbContext.InventoryWriteoffItems.Where(x => x.InventoryWriteoffId == inventoryWriteoffId).ToListAsync();

                foreach (var item in inventoryWriteoffItems)
                {
                    // If the income has several items for the same ingredient, only the first
                    // one's Count is applied.
                    var incomeItem = income.IncomeItems.FirstOrDefault(x => x.IngredientId == item.IngredientId);

                    if (incomeItem != null)
                    {
                        {
                            if (whenCreated)
                            {
                                item.WarehouseCount += incomeItem.Count;
                            }
                            else
                            {
                                item.WarehouseCount -= incomeItem.Count;
                            }

                            // For example, ActualCount 8 and WarehouseCount 5 with an income Count
                            // of 3 on creation gives WarehouseCount 8 and WriteoffCount 0.
                            item.WriteoffCount = item.ActualCount - item.WarehouseCount;

                            _dbContext.Entry(item).State = EntityState.Modified;
                        }
                    }
                }
            }

            // Nothing is saved until every write-off has been processed.
            await _dbContext.SaveChangesAsync();
        }
    }
}
