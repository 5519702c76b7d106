/*
 * Records the stock that an order or a worker's personal order uses up, and can later put that
 * stock back. MakeOutcome asks the consumption service for per-ingredient, per-warehouse
 * quantities and subtracts them from the matching IngredientWarehouse rows. It then stores an
 * OrderOutCome that holds those quantities and saves it in one SaveChangesAsync call together with
 * the stock changes. The restore methods find that outcome by its order id, add each item's
 * quantity back and delete the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public class OrderOutcomeService : IOrderOutcomeService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IIngredientConsumptionService _ingredientConsumptionService;

        public OrderOutcomeService(TelviDorDbContext dbContext, IIngredientConsumptionService ingredientConsumptionService)
        {
            _dbContext = dbContext;
            _ingredientConsumptionService = ingredientConsumptionService;
        }

        public async Task<OrderOutCome> MakeOutcomeByOrderId(int orderId)
        {
            return await MakeOutcome(OrderOutcomeEntity.Order, orderId);
        }

        public async Task<OrderOutCome> MakeOutcomeByPersonalWorkerOrderId(int workerPersonalOrderId)
        {
            return await MakeOutcome(OrderOutcomeEntity.WorkerPersonalOrder, workerPersonalOrderId);
        }

        /// <summary>
        /// Both public entry points funnel here, and the entity kind decides which consumption
        /// query runs and which id column is filled.
        /// </summary>
        private async Task<OrderOutCome> MakeOutcome(OrderOutcomeEntity orderOutcomeEntity, int id)
        {
            IEnumerable<IngredientConsumption> ingredientConsumption = new List<IngredientConsumption>();
            // Personal orders keep this current time as the outcome date, while orders replace it
            // with the order's Closed time.
            DateTime created = DateTime.Now;

            if (orderOutcomeEntity == OrderOutcomeEntity.Order)
            {
                ingredientConsumption = await _ingredientConsumptionService.GenerateConsumptionByOrderId(id);
                // The projection loads only Id and Closed, which is all this method needs from the
                // order.
                var order = await _dbContext.Orders
                    .Select(f => new
                    {
                        f.Id,
                        f.Closed
                    })
                    .FirstOrDefaultAsync(t => t.Id == id);
                created = order.Closed;
            }
            else
            {
                ingredientConsumption = await _ingredientConsumptionService
                        .GenerateConsumptionByWorkerPersonalOrderId(id);
            }

            // The stock is changed before the outcome exists, but nothing is written until the
            // SaveChangesAsync below, so both are saved together.
            await WriteoffIngredients(ingredientConsumption);

            // Only one of OrderId and WorkerPersonalOrderId gets the id; the other stays null.
            // Each consumption record becomes one item, and restoring later relies on its
            // quantity.
            OrderOutCome outCome = new OrderOutCome()
            {
                OrderId = orderOutcomeEntity == OrderOutcomeEntity.Order ? id : null,
                WorkerPersonalOrderId = orderOutcomeEntity == OrderOutcomeEntity.WorkerPersonalOrder ? id : null,
                Entity = orderOutcomeEntity,
                Created = created,
                OrderOutComeItems = ingredientConsumption.Select(item => new OrderOutComeItem
                {
                    IngredientId = item.IngredientId,
                    WarehouseId = item.WarehouseId,
                    TotalConsumeCount = item.Quantity,
                    SelfPrice = item.SelfPrice
                }).ToList()
            };

            _dbContext.OrderOutComes.Add(outCome);
            await _dbContext.SaveChangesAsync();

            return outCome;
        }

        /// <summary>
        /// Lowers the stock but does not save it, because the caller's SaveChangesAsync does that.
        /// All matching stock rows are loaded in one query, so there is no query per item.
        /// </summary>
        private async Task WriteoffIngredients(IEnumerable<IngredientConsumption> items)
        {
            HashSet<int> warehousesIdList = items.Select(t => t.WarehouseId).Distinct().ToHashSet();
            HashSet<int> ingredientsIdList = items.Select(t => t.IngredientId).Distinct().ToHashSet();

            List<IngredientWarehouse> existingWarehouses = await _dbContext.IngredientWarehouses
                .Where(x => ingredientsIdList.Contains(x.IngredientId) && warehousesIdList.Contains(x.WarehouseId.Value))
                .ToListAsync();

            foreach (var item in items)
            {
                // Several items can share an ingredient and warehouse. For example, (ingredient 5,
                // warehouse 2) with quantities 3 and 1 both hit the same row, so a count of 10
                // becomes 6.
                var ingredientWarehouse = existingWarehouses.FirstOrDefault(t =>
                    t.IngredientId == item.IngredientId && t.WarehouseId == item.WarehouseId);

                if (ingredientWarehouse == null)
                {
                    ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, item.WarehouseId);

                    // A row obtained outside the first query is added to the list, so a later item
                    // with the same pair uses it again.
                    existingWarehouses.Add(ingredientWarehouse);
                }

                ingredientWarehouse.Count -= item.Quantity;
            }
        }

        public async Task RestoreIngredientsAndSemiProductsByOrderId(int orderId)
        {
            // The outcome's items are loaded along with it because RestoreInner goes through them.
            OrderOutCome orderOutCome = await _dbContext.OrderOutComes
                .Include(x => x.OrderOutComeItems)
                .FirstOrDefaultAsync(x => x.OrderId == orderId);

            // If no outcome exists, nothing was written off, or it was already restored, so the
            // method returns.
            if (orderOutCome == null)
            {
                return;
            }

            await RestoreInner(orderOutCome);
        }

        public async Task RestoreIngredientsAndSemiProductsByWorkerPersonalOrderId(int workerPersonalOrderId)
        {
            OrderOutCome orderOutCome = await _dbContext.OrderOutComes
                .Include(x => x.OrderOutComeItems)
                .FirstOrDefaultAsync(x => x.WorkerPersonalOrderId == workerPersonalOrderId);

            if (orderOutCome == null)
            {
                return;
            }

            await RestoreInner(orderOutCome);
        }

        /// <summary>
        /// Undoes WriteoffIngredients by adding each item's TotalConsumeCount back to its
        /// ingredient-warehouse stock.
        /// </summary>
        private async Task RestoreInner(OrderOutCome orderOutCome)
        {
            // The set holds nullable ids because the outcome items' WarehouseId is nullable.
            HashSet<int?> warehousesIdList = orderOutCome.OrderOutComeItems.Select(t => t.WarehouseId).Distinct().ToHashSet();
            HashSet<int> ingredientsIdList = orderOutCome.OrderOutComeItems.Select(t => t.IngredientId).Distinct().ToHashSet();

            List<IngredientWarehouse> existingWarehouses = await _dbContext.IngredientWarehouses
                .Where(x =>
                    ingredientsIdList.Contains(x.IngredientId) && warehousesIdList.Contains(x.WarehouseId.Value))
                .ToListAsync();

            foreach (var item in orderOutCome.OrderOutComeItems)
            {
                var ingredientWarehouse = existingWarehouses.FirstOrDefault(t =>
                    t.IngredientId == item.IngredientId && t.WarehouseId == item.WarehouseId);

                if (ingredientWarehouse == null)
                {
                    if (item.WarehouseId != null)
                    {
                        ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, item.WarehouseId.Value);

                        existingWarehouses.Add(ingredientWarehouse);
                    }
                }

                ingredientWarehouse.Count += item.TotalConsumeCount;
            }
            // Removing the outcome in the same save as the stock change means a second restore for
            // the same order finds nothing and leaves the stock alone.
            _dbContext.OrderOutComes.Remove(orderOutCome);
            await _dbContext.SaveChangesAsync();
        }
    }
}
