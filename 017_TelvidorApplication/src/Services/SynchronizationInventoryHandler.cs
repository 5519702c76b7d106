/*
 * Receives inventory write-offs from synchronization and applies them to warehouse stock through
 * the database context: creating, cancelling or updating an inventory. Each public method first
 * resolves the acting worker and the target records by their external ArticulId. It then adjusts
 * the per-ingredient warehouse counts and persists everything with a single SaveChangesAsync call.
 * Failures are returned as Result failures with an error code, and nothing is saved on those
 * paths. UpdateInventory depends on AddHistoryToContext to snapshot the previous version before
 * the stored inventory is overwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// All work goes through the one injected context, so tracked changes from every step of a call
    /// are flushed together at its end.
    /// </summary>
    internal class SynchronizationInventoryHandler : ISynchronizationInventoryHandler
    {
        private readonly TelviDorDbContext _dbContext;

        public SynchronizationInventoryHandler(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        
        public async Task<Result<InventoryWriteoff>> CancelInventory(
            SynchronizationCancel synchronizationCancel)
        {
            // The worker is matched by ArticulId, the id used by the synchronizing side, and
            // soft-deleted workers are excluded. Only the local Id is kept, so the worker is read
            // without tracking.
            var adminWorker = await _dbContext.Workers
                .AsNoTracking()
                .Where(x => !x.IsDeleted)
                .Where(x => x.ArticulId == synchronizationCancel.WorkerId)
                .FirstOrDefaultAsync();

            if (adminWorker == null)
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.EntityWithTargetFieldNotExist,
                        $"сотрудник с id {synchronizationCancel.WorkerId} не существует");
            }

            // Items are loaded eagerly because the stock rollback below walks them.
            var inventory = await _dbContext.InventoryWriteoffs
                .Include(x => x.Items)
                .Where(x => x.ArticulId == synchronizationCancel.EntityId)
                .FirstOrDefaultAsync();

            if (inventory == null)
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.EntityWithTargetFieldNotExist,
                        "Инвентаризация не найдена");
            }

            // A cancelled inventory has status Deleted, so a repeated cancel request fails here
            // instead of rolling back stock a second time.
            if (inventory.InventoryStatus == InventoryStatus.Deleted)
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.DeletedEntities, "Инвентаризация уже была отменена");
            }
            
            // Stock is rolled back only while the inventory has status New. Each item's
            // WriteoffCount is subtracted from the ingredient's warehouse count; for example, a
            // count of 10 with a WriteoffCount of 3 becomes 7. Any other status leaves stock
            // untouched and only marks the record cancelled.
            if (inventory.InventoryStatus == InventoryStatus.New)
            {
                foreach (var item in inventory.Items)
                {
                    // WarehouseId is nullable on the entity, and .Value throws if it was never
                    // set.
                    var byIngredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, inventory.WarehouseId.Value);
                    byIngredientWarehouse.Count -= item.WriteoffCount;
                    byIngredientWarehouse.LastUpdated = DateTime.Now;
                }
            }
            
            // The inventory is soft-deleted by status rather than removed, keeping a record of who
            // cancelled it and when.
            inventory.CanceledWorkerId = adminWorker.Id;
            inventory.CanceledAt = DateTime.Now;
            inventory.InventoryStatus = InventoryStatus.Deleted;

            await _dbContext.SaveChangesAsync();

            return Result<InventoryWriteoff>.CreateSuccess(inventory);
        }

        public async Task<Result<InventoryWriteoff>> CreateInventory(
            SynchronizationInventory synchronizationInventory)
        {
            var adminWorker = await _dbContext.Workers
                .AsNoTracking()
                .Where(x => !x.IsDeleted)
                .Where(x => x.ArticulId == synchronizationInventory.WorkerId)
                .FirstOrDefaultAsync();

            if (adminWorker == null)
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.EntityWithTargetFieldNotExist,
                        $"сотрудник с id {synchronizationInventory.WorkerId} не существует");
            }

            // The external Id is the idempotency key, so a resent creation request is rejected
            // instead of being applied twice.
            if (await _dbContext.InventoryWriteoffs.AnyAsync(x => x.ArticulId == synchronizationInventory.Id))
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.EntityConstraint,
                        "инвентаризация уже была произведена");
            }
            
            var warehouse = await _dbContext.Warehouses
                .FirstOrDefaultAsync(t => t.ArticulId == synchronizationInventory.WarehouseId);

            if (warehouse == null)
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.EntityConstraint,
                        $"Не удалось найти склад с id {synchronizationInventory.WarehouseId}");
            }
            
            // New inventories start in status Created, with foreign keys set to local Ids.
            // ArticulId keeps the external Id for later update and cancel lookups.
            var inventory = new InventoryWriteoff()
            {
                Comment = synchronizationInventory.Comment,
                CreatedAt = synchronizationInventory.CreatedAt,
                WorkerId = adminWorker.Id,
                Items = new List<InventoryWriteoffItem>(),
                ArticulId = synchronizationInventory.Id,
                InventoryStatus = InventoryStatus.Created,
                WarehouseId = warehouse.Id
            };

            foreach (var item in synchronizationInventory.Items)
            {
                // An unknown ingredient aborts the whole request before SaveChangesAsync runs, so
                // nothing from this call is persisted.
                var ingredient = await _dbContext.Ingredients.FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);

                if (ingredient == null)
                {
                    return Result<InventoryWriteoff>
                        .CreateFail(ErrorCode.EntityWithTargetFieldNotExist,
                            $"ингредиент {item.IngredientId} не найдет");
                }

                // The current self price is captured on the item at inventory time, so later price
                // changes do not alter this inventory's valuation.
                var ingredientSelfPrice =
                    await _dbContext.GetCurrentIngredientSelfPriceAmount(ingredient.Id, warehouse.Id);
                
                var byIngredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(ingredient.Id, warehouse.Id);

                // Stock is overwritten with the counted remainder rather than adjusted by the
                // difference. A recorded count of 12 sets the warehouse count to 12 whatever it
                // held before.
                byIngredientWarehouse.Count = item.AfterInventoryRemainder;
                byIngredientWarehouse.LastUpdated = DateTime.Now;
                
                inventory.Items.Add(new InventoryWriteoffItem()
                {
                    ArticulId = item.Id,
                    IngredientId = ingredient.Id,
                    WarehouseCount = item.BeforeInventoryRemainder,
                    WriteoffCount = item.DifferenceCount,
                    ActualCount = item.AfterInventoryRemainder,
                    IngredientSelfPrice = ingredientSelfPrice
                });
            }

            // Adding the root also adds the new items through the Items collection, and one
            // SaveChangesAsync writes them together with the stock changes.
            _dbContext.InventoryWriteoffs.Add(inventory);
            
            await _dbContext.SaveChangesAsync();
            
            return Result<InventoryWriteoff>.CreateSuccess(inventory);
        }

        public async Task<Result<InventoryWriteoff>> UpdateInventory(
            SynchronizationInventoryUpdate synchronizationInventoryUpdate)
        {
            // Current holds the new state of the inventory; Previous is passed on to the history
            // snapshot.
            var current = synchronizationInventoryUpdate.Current;
            
            var adminWorker = await _dbContext.Workers
                .AsNoTracking()
                .Where(x => !x.IsDeleted)
                .Where(x => x.ArticulId == current.WorkerId)
                .FirstOrDefaultAsync();

            if (adminWorker == null)
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.EntityWithTargetFieldNotExist,
                        $"сотрудник с id {current.WorkerId} не существует");
            }
            
            var inventory = await _dbContext.InventoryWriteoffs
                .Include(f => f.Items)
                .Where(x => x.ArticulId == current.Id)
                .FirstOrDefaultAsync();

            if (inventory == null)
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.EntityWithTargetFieldNotExist, "инвентаризации не существует");
            }
            
            if (inventory.InventoryStatus == InventoryStatus.Deleted)
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.DeletedEntities, "Инвентаризация отменена");
            }

            // Finds the newest non-deleted inventory by CreatedAt across all inventories.
            var last = await _dbContext.InventoryWriteoffs
                .AsNoTracking()
                .OrderByDescending(x => x.CreatedAt)
                .Where(x => x.InventoryStatus != InventoryStatus.Deleted)
                .FirstOrDefaultAsync();

            // Only that newest inventory may be updated, so an edit cannot rewrite stock
            // underneath a later inventory.
            if (last.Id != inventory.Id)
            {
                return Result<InventoryWriteoff>
                    .CreateFail(ErrorCode.InvalidOperation, "Нельзя провести инвентаризацию, более раняя существует");
            }


            // The history entry is only added to the context here; it is persisted by the
            // SaveChangesAsync at the end of this method, together with the update.
            await AddHistoryToContext(inventory.Id, synchronizationInventoryUpdate.Previous);

            // Resetting CreatedAt to now keeps this inventory the newest one for the check above
            // on later updates.
            inventory.CreatedAt = DateTime.Now;
            inventory.Comment = current.Comment;
            inventory.InventoryStatus = InventoryStatus.Created;
            inventory.WorkerId = adminWorker.Id;

            foreach (var item in current.Items)
            {
                var ingredient = await _dbContext.Ingredients
                    .FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);

                if (ingredient == null)
                {
                    return Result<InventoryWriteoff>
                        .CreateFail(ErrorCode.EntityWithTargetFieldNotExist,
                            $"ингредиент {item.IngredientId} не найдет");
                }

                var ingredientSelfPrice =
                    await _dbContext.GetCurrentIngredientSelfPriceAmount(ingredient.Id, inventory.WarehouseId.Value);
                
                // SingleAsync throws if this inventory has no item for the ingredient or has more
                // than one, so an update cannot add ingredients that were not in the original
                // inventory.
                var inventoryItem = await _dbContext.InventoryWriteoffItems
                    .SingleAsync(i => i.IngredientId == ingredient.Id && i.InventoryWriteoffId == inventory.Id);
                
                var byIngredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(ingredient.Id, inventory.WarehouseId.Value);

                // The old write-off is undone and the new difference applied. For example, a count
                // of 10 with a stored WriteoffCount of 3 and a new DifferenceCount of 5 gives 10 -
                // 3 + 5 = 12.
                byIngredientWarehouse.Count -= inventoryItem.WriteoffCount;
                byIngredientWarehouse.Count += item.DifferenceCount;
                byIngredientWarehouse.LastUpdated = DateTime.Now;
                
                inventoryItem.ActualCount = item.AfterInventoryRemainder;
                inventoryItem.WriteoffCount = item.DifferenceCount;
                inventoryItem.IngredientSelfPrice = ingredientSelfPrice;
                
                // Both entries are marked Modified so all their columns are written on save.
                _dbContext.Entry(byIngredientWarehouse).State = EntityState.Modified;
                _dbContext.Entry(inventoryItem).State = EntityState.Modified;
            }
            
            // Update marks the inventory as modified, so its changed header fields are saved with
            // the item and stock changes in one SaveChangesAsync.
            _dbContext.InventoryWriteoffs.Update(inventory);
            await _dbContext.SaveChangesAsync();

            return Result<InventoryWriteoff>.CreateSuccess(inventory);
        }

        /// <summary>
        /// Builds a history record of the inventory as it was before the update. Comment and
        /// WorkerId come from the stored row, while the item counts and ArticulId come from the
        /// Previous payload sent by the synchronizing side.
        /// </summary>
        private async Task AddHistoryToContext(int inventoryId, SynchronizationInventory synchronizationInventory)
        {
            // This is read without tracking so it does not clash with the tracked instance that
            // UpdateInventory is editing.
            var old = await _dbContext.InventoryWriteoffs
                .AsNoTracking()
                .Include(x => x.Items)
                .FirstOrDefaultAsync(x => x.Id == inventoryId);
     
            var history = new InventoryWriteoffHistory()
            {
                Comment = old.Comment,
                CreatedAt = DateTime.Now,
                InventoryWriteoffId = inventoryId,
                WorkerId = old.WorkerId,
                ArticulId = synchronizationInventory.Id,
                Items = new List<InventoryWriteoffItemHistory>()
            };

            foreach (var item in synchronizationInventory.Items)
            {
                // Ingredients are resolved by external id to store local foreign keys; the lookup
                // result is dereferenced directly in the item below.
                var ingredient = await _dbContext.Ingredients
                    .FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);

                history.Items.Add(new InventoryWriteoffItemHistory()
                {
                    ActualCount = item.AfterInventoryRemainder,
                    IngredientId = ingredient.Id,
                    WarehouseCount = item.BeforeInventoryRemainder,
                    WriteoffCount = item.DifferenceCount,
                    ArticulId = item.Id
                });
            }

            // Adding the root also adds its item histories through the Items collection.
            _dbContext.InventoryWriteoffHistories.Add(history);
        }
    }
}
