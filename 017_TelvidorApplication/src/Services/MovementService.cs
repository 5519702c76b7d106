/*
 * Records an ingredient transfer between two warehouses and can later reverse it, keeping
 * per-warehouse ingredient counts and self-price records in step. AcceptMovement turns a
 * MovementDto into a Movement with items whose TotalQuantity applies any packing coefficient, then
 * shifts stock only on warehouses flagged IsLocalDesktop. When the target warehouse is local, it
 * also builds an IngredientIncome and asks the price calculator for new self-price rows.
 * CancelMovement reverses the stock shift and deletes those rows, but only for the most recently
 * accepted movement. Both methods save first and then queue price recalculation through the
 * fire-and-forget service.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using Telvidor.Application.Common;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Inventory;
using Telvidor.Application.Contract.Services.Price;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// Works directly on the injected DbContext; each public method ends with one or more
    /// SaveChangesAsync calls before returning a Result.
    /// </summary>
    public class MovementService : IMovementService
    {
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Runs the price recalculation after the stock changes have been saved, using a scope
        /// handed to the queued delegate.
        /// </summary>
        private readonly IFireAndForgetService _fireAndForgetService;

        /// <summary>
        /// Used only inside the request, to create self-price rows for movements into a local
        /// warehouse.
        /// </summary>
        private readonly IIngredientPriceCalculator _ingredientPriceCalculator;

        public MovementService(TelviDorDbContext dbContext, IFireAndForgetService fireAndForgetService, IIngredientPriceCalculator ingredientPriceCalculator)
        {
            _dbContext = dbContext;
            _fireAndForgetService = fireAndForgetService;
            _ingredientPriceCalculator = ingredientPriceCalculator;
        }
        /// <summary>
        /// Fails with EntityAlreadyExist when a stored movement already carries this DTO Id as its
        /// ArticulId, so the same transfer is not applied twice.
        /// </summary>
        public async Task<Result<Movement>> AcceptMovement(MovementDto movementDto)
        {
            if (await _dbContext.Movements.AnyAsync(x => x.ArticulId == movementDto.Id))
            {
                return Result<Movement>.CreateFail(ErrorCode.EntityAlreadyExist, "данное перемещение уже было обработано");
            }

            var fromWarehouse = await _dbContext.Warehouses.FindAsync(movementDto.FromWarehouseId);
            var toWarehouse = await _dbContext.Warehouses.FindAsync(movementDto.ToWarehouseId);

            // AcceptedAt falls back to the current time when the DTO has none, so the later cast
            // of AcceptedAt to DateTime always has a value.
            var movement = new Movement
            {
                ArticulId = movementDto.Id,
                AcceptedAt = movementDto.AcceptedAt ?? DateTime.Now,
                Status = MovementStatus.Accepted,
                CreatedAt = DateTime.Now,
                Comment = movementDto.Comment,
                MovementItems = new List<MovementItem>(),
                AcceptedWorkerId = movementDto.AcceptedWorkerId,
                FromWarehouseId = fromWarehouse.Id,
                ToWarehouseId = toWarehouse.Id,
            };

            // Stays empty when the target is not local, so the self-price loop after the first
            // save adds nothing.
            IEnumerable<IngredientSelfPrice> ingredientSelfPrices = new List<IngredientSelfPrice>();

            if (toWarehouse.IsLocalDesktop)
            {
                // The income is built from the DTO rather than from movement.MovementItems, so it
                // converts packing quantities on its own, in ToIngredientIncome.
                var ingredientIncome = await ToIngredientIncome(movementDto, toWarehouse.Id);

                ingredientSelfPrices = await _ingredientPriceCalculator.CreateNewIngredientSelfPrice(ingredientIncome);
            }

            foreach (var item in movementDto.Items)
            {
                var ingredientPacking = await _dbContext.IngredientPackings.FirstOrDefaultAsync(t => t.Id == item.IngredientPackingId);

                // TotalQuantity is in base units: with a packing coefficient of 12 and Quantity 3
                // it is 36; with no packing found it equals Quantity.
                var movementItem = new MovementItem
                {
                    ArticulId = item.Id,
                    IngredientId = item.IngredientId,
                    Price = item.Price,
                    Quantity = item.Quantity,
                    IngredientPackingId = ingredientPacking?.Id,

                    TotalQuantity = (ingredientPacking != null) ? ingredientPacking.Coefficient * item.Quantity : item.Quantity
                };

                movement.MovementItems.Add(movementItem);
            }

            // Stock moves only on local warehouses: a local source loses TotalQuantity and a local
            // target gains it, with rows created on demand by GetOrCreateIngredientWarehouse.
            foreach (var item in movement.MovementItems)
            {
                if (fromWarehouse.IsLocalDesktop)
                {
                    var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, fromWarehouse.Id);

                    ingredientWarehouse.Count -= item.TotalQuantity;
                }

                if (toWarehouse.IsLocalDesktop)
                {
                    var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, toWarehouse.Id);

                    ingredientWarehouse.Count += item.TotalQuantity;
                }
            }

            _dbContext.Movements.Add(movement);

            // The first save stores the movement so that its Id is known and can be written into
            // each new self-price row as ModelId.
            await _dbContext.SaveChangesAsync();

            // Only rows with Id 0 are attached to this movement as ModelType Movement; rows that
            // already have an Id are left as they are.
            foreach (var ingredientSelfPrice in ingredientSelfPrices.Where(x => x.Id == 0))
            {
                ingredientSelfPrice.ModelId = movement.Id;
                ingredientSelfPrice.ModelType = IngredientSelfPriceModelType.Movement;
                _dbContext.IngredientSelfPrices.Add(ingredientSelfPrice);
            }
            await _dbContext.SaveChangesAsync();

            if (toWarehouse.IsLocalDesktop)
            {
                // Recalculates average ingredient self-prices, related recipes and product
                // self-prices on order items from AcceptedAt onward, for the moved ingredients
                // only, with services resolved from the delegate's scope.
                _fireAndForgetService.Execute(async (scope) =>
                {
                    var ingredientSelfPriceService = scope.ServiceProvider.GetRequiredService<IIngredientPriceCalculator>();
                    var productSelfPriceService = scope.ServiceProvider.GetRequiredService<IProductPriceCalculator>();

                    await ingredientSelfPriceService.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(movement.MovementItems.Select(x => x.IngredientId));
                    await productSelfPriceService.CalculateAndSetProductSelfPriceToOrderItems((DateTime)movement.AcceptedAt, movement.MovementItems.Select(x => x.IngredientId));
                    return;
                });
            }



            return Result<Movement>.CreateSuccess(movement);
        }

        /// <summary>
        /// Loads both warehouses and the items with their packings, because the reversal needs
        /// IsLocalDesktop and TotalQuantity for every item.
        /// </summary>
        public async Task<Result<Movement>> CancelMovement(int movementId, int workerId)
        {
            var movement = await _dbContext.Movements.Include(t => t.FromWarehouse).Include(t => t.ToWarehouse)
           .Include(x => x.MovementItems).ThenInclude(t => t.IngredientPacking)
           .FirstOrDefaultAsync(x => x.Id == movementId);

            if (movement == null)
            {
                return Result<Movement>.CreateFail(
                    TelviDor.Shared.Constants.EntityNotFound,
                        $"Пермещение c id {movementId} не существует");
            }

            if (movement.Status == MovementStatus.Canceled)
            {
                return Result<Movement>.CreateFail(
                    TelviDor.Shared.Constants.EntityCanceled,
                        $"Пермещение уже {movementId} отменен");
            }
            // A movement without a target warehouse is refused, and later code relies on
            // ToWarehouseId having a value.
            if (!movement.ToWarehouseId.HasValue)
            {
                return Result<Movement>.CreateFail(
                    TelviDor.Shared.Constants.SomethingWentWrong,
                        $"Данное перемещение не подлежит отмене {movementId}");
            }

            // Only the newest movement can be canceled: any accepted movement with a later
            // AcceptedAt blocks the cancellation, whichever warehouses it involves.
            if (await _dbContext.Movements.Where(x => x.Status == MovementStatus.Accepted)
                .Where(x => x.AcceptedAt.Value > movement.AcceptedAt)
                .AnyAsync())
            {
                return Result<Movement>.CreateFail(
                    TelviDor.Shared.Constants.SomethingWentWrong,
                        $"Нельзя отменить текущее перемешение {movementId} так как она не является последней ");
            }

            // These are the self-price rows that AcceptMovement linked through ModelType Movement
            // and ModelId; removing them undoes the priced income.
            var ingredientSelfPrices = await _dbContext.IngredientSelfPrices
                .Where(x => x.ModelType == IngredientSelfPriceModelType.Movement && x.ModelId == movement.Id)
                .ToListAsync();

            _dbContext.RemoveRange(ingredientSelfPrices);

            // Mirrors the acceptance step in reverse: a local source gets TotalQuantity back and a
            // local target gives it up.
            foreach (var item in movement.MovementItems)
            {
                if (movement.FromWarehouse.IsLocalDesktop)
                {
                    var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, movement.FromWarehouse.Id);

                    ingredientWarehouse.Count += item.TotalQuantity;
                }

                if (movement.ToWarehouse.IsLocalDesktop)
                {
                    var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, movement.ToWarehouse.Id);

                    ingredientWarehouse.Count -= item.TotalQuantity;
                }
            }

            movement.CanceledAt = DateTime.Now;
            movement.Status = MovementStatus.Canceled;
            movement.CanceledWorkerId = workerId;
            // The movement is marked Modified explicitly, and the single save stores the status
            // change, the stock changes and the removed self-price rows together.
            _dbContext.Entry(movement).State = EntityState.Modified;
            await _dbContext.SaveChangesAsync();

            // Runs after the save so that the recalculation reads the canceled state; the order is
            // per-warehouse self-prices, then averages and recipes, then product prices, then
            // inventory.
            _fireAndForgetService.Execute(async (scope) =>
            {
                var ingredeintSelfPriceService = scope.ServiceProvider.GetRequiredService<IIngredientPriceCalculator>();
                var productSelfPriceService = scope.ServiceProvider.GetRequiredService<IProductPriceCalculator>();
                var inventoryService = scope.ServiceProvider.GetRequiredService<IInventoryRecalculation>();

                // FromWarehouseId.Value is read only when the loaded source warehouse is local.
                if (movement.FromWarehouse.IsLocalDesktop)
                {
                    await ingredeintSelfPriceService.UpdateIngredientsSelfPrices(movement.AcceptedAt.Value, movement.FromWarehouseId.Value,
                        movement.MovementItems.Select(t => t.IngredientId));
                }

                if (movement.ToWarehouse.IsLocalDesktop)
                {
                    await ingredeintSelfPriceService.UpdateIngredientsSelfPrices(movement.AcceptedAt.Value, movement.ToWarehouseId.Value,
                        movement.MovementItems.Select(t => t.IngredientId));
                }
                await ingredeintSelfPriceService.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(movement.MovementItems.Select(t => t.IngredientId));
                await productSelfPriceService.CalculateAndSetProductSelfPriceToOrderItems((DateTime)movement.AcceptedAt, movement.MovementItems.Select(x => x.IngredientId));
                // Lets inventory records that depend on this movement be recalculated now that it
                // is canceled.
                await inventoryService.RecalculateWhenMovementCanceled(movement.Id);
                return;
            });

            return Result<Movement>.CreateSuccess(movement);
        }


        /// <summary>
        /// Builds the income that the price calculator turns into self-price rows, for the
        /// warehouse given as warehouseId.
        /// </summary>
        private async Task<IngredientIncome> ToIngredientIncome(MovementDto movement, int warehouseId)
        {
            // Id 0 is passed because the movement has no stored Id yet; AcceptMovement sets
            // ModelId after the first save.
            var ingredientIncome = new IngredientIncome(0, movement.CreatedAt, warehouseId, IngredientSelfPriceModelType.Movement);

            // A null Items list gives an income with no items.
            if (movement.Items != null)
            {
                foreach (var item in movement.Items)
                {
                    var ingredientPacking = await _dbContext.IngredientPackings.FirstOrDefaultAsync(t => t.Id == item.IngredientPackingId);

                    // Uses the same coefficient rule as TotalQuantity in AcceptMovement, so income
                    // quantities match the stock that was added.
                    decimal quantity = (ingredientPacking != null) ? ingredientPacking.Coefficient * item.Quantity : item.Quantity;

                    ingredientIncome.IngredientIncomeItems.Add(new IngredientIncomeItem(item.Id, quantity, item.IngredientId, item.Price));
                }
            }
            return ingredientIncome;
        }
    }
}
