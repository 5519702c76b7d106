/*
 * Turns movement records received from synchronization into local movements and cancels them,
 * translating external ArticulId values into local database ids before handing the work to the
 * movement service. AcceptMovement runs Map, which resolves both warehouses through
 * GetOrCreateWarehouse, the accepting worker, and each item's ingredient and packing, then passes
 * the built MovementDto on. CancelMovement resolves the movement and the worker the same way and
 * delegates the cancel using local ids. Warehouse handling depends on Key: a warehouse whose
 * company id equals it must already exist, while other warehouses are found or created. A failed
 * lookup or check stops processing and returns a failed Result.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class SynchronizationMovementService : ISynchronizationMovementService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IMovementService _movementService;
        /// <summary>
        /// Calls the provider on every access; this class keeps no copy of the value.
        /// </summary>
        public string Key => _regEditValueProvider.GetUniqueServerKeyValue();

        public SynchronizationMovementService(TelviDorDbContext dbContext, IRegEditValueProvider regEditValueProvider, IMovementService movementService)
        {
            _dbContext = dbContext;
            _regEditValueProvider = regEditValueProvider;
            _movementService = movementService;
        }
        /// <summary>
        /// Only the failure message from Map is carried into the returned result; its error code is
        /// not passed on.
        /// </summary>
        public async Task<Result<Movement>> AcceptMovement(WebMovementDto webMovementDto)
        {
            var movementResult = await Map(webMovementDto);
            if (!movementResult.IsSuccess)
                return Result<Movement>.CreateFail(movementResult.Message);

            return await _movementService.AcceptMovement(movementResult.Value);
        }

        public async Task<Result<Movement>> CancelMovement(SynchronizationCancel synchronizationCancel)
        {
            // The incoming EntityId is matched against ArticulId, the external id, and the local
            // Id found here is what the movement service receives.
            var movement = await _dbContext.Movements.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == synchronizationCancel.EntityId);

            if (movement == null)
                return Result<Movement>.CreateFail(ErrorCode.NotFound, $"Пермещение c id {synchronizationCancel.EntityId} не существует");

            if (movement.Status == TelviDor.Domain.Enumerations.MovementStatus.Canceled)
                return Result<Movement>.CreateFail(ErrorCode.NotFound, $"Пермещение уже {synchronizationCancel.EntityId} отменен");

            // A movement without a destination warehouse is refused as not cancellable, and it is
            // reported with a not-found code like the other checks.
            if (movement.ToWarehouseId == null)
                return Result<Movement>.CreateFail(ErrorCode.NotFound, $"Данное перемещение не подлежит отмене {synchronizationCancel.EntityId}");

            // Soft-deleted workers are excluded, so a worker that exists but is marked deleted
            // fails the same way as an unknown id.
            var worker = await _dbContext.Workers.AsNoTracking().Where(x => !x.IsDeleted).Where(x => x.ArticulId == synchronizationCancel.WorkerId).FirstOrDefaultAsync();

            if (worker == null)
                return Result<Movement>.CreateFail(ErrorCode.NotFound, $"сотрудник с id {synchronizationCancel.WorkerId} не существует");

            return await _movementService.CancelMovement(movement.Id, worker.Id);
        }

        /// <summary>
        /// Builds a MovementDto keyed by local ids from a synchronized movement.
        /// GetOrCreateWarehouse may insert and save warehouses before the worker and items are
        /// checked, so those warehouses stay in the database even when a later check fails the
        /// mapping.
        /// </summary>
        public async Task<Result<MovementDto>> Map(WebMovementDto movementDto)
        {
            var fromWarehouseResult = await GetOrCreateWarehouse(movementDto.FromWarehouse);

            if (!fromWarehouseResult.IsSuccess)
                return Result<MovementDto>.CreateFail(fromWarehouseResult.Message);

            var toWarehouseResult = await GetOrCreateWarehouse(movementDto.ToWarehouse);

            if (!toWarehouseResult.IsSuccess)
                return Result<MovementDto>.CreateFail(toWarehouseResult.Message); ;

            var worker = await _dbContext.Workers.AsNoTracking().Where(x => !x.IsDeleted).Where(x => x.ArticulId == movementDto.WorkerId).FirstOrDefaultAsync();

            if (worker == null)
                return Result<MovementDto>.CreateFail(ErrorCode.NotFound, $"сотрудник с id {movementDto.WorkerId} не существует");

            // CreatedAt is stamped with the local clock at mapping time, while AcceptedAt is
            // copied from the incoming record.
            var movement = new MovementDto
            {
                Id = movementDto.Id,
                AcceptedAt = movementDto.AcceptedAt,
                CreatedAt = DateTime.Now,
                Comment = movementDto.Comment,
                AcceptedWorkerId = worker.Id,
                FromWarehouseId = fromWarehouseResult.Value.Id,
                ToWarehouseId = toWarehouseResult.Value.Id, 
            };

            var movementItems = new List<MovementItemDto>();
            // Items are checked one at a time, and the first bad item fails the whole movement, so
            // no partial item list is ever returned.
            foreach (var item in movementDto.Items)
            {
                var ingredient = await _dbContext.Ingredients.FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);
                if (ingredient == null)
                    return Result<MovementDto>.CreateFail(ErrorCode.NotFound, $"Ингредиент с id {item.IngredientId} не удалось найти");

                // Zero is rejected along with negative quantities, whereas the next check still
                // allows a price of zero.
                if (item.Quantity <= 0)
                    return Result<MovementDto>.CreateFail(ErrorCode.ValidationError, $"{ingredient.Title} количеcтво не может быть меньше нуля");

                if (item.Price < 0)
                    return Result<MovementDto>.CreateFail(ErrorCode.DatabaseError, $"{ingredient.Title} цена не может быть меньше нуля");

                // Packing is optional: if the item has none, IngredientPackingId stays null; if it
                // has one, its external Id must resolve or the mapping fails.
                IngredientPacking ingredientPacking = null;
                if (item.IngredientPacking != null)
                {
                    ingredientPacking = await _dbContext.IngredientPackings.FirstOrDefaultAsync(t => t.ArticulId == item.IngredientPacking.Id);
                    if (ingredientPacking == null)
                        return Result<MovementDto>.CreateFail(ErrorCode.NotFound, $"Фасовка ингредиента {ingredient.Title} с id {item.IngredientPacking.Id} не удалось найти");
                }

                var movementItem = new MovementItemDto
                {
                    ArticulId = item.Id,
                    IngredientId = ingredient.Id,
                    Price = item.Price,
                    Quantity = item.Quantity,
                    IngredientPackingId = ingredientPacking?.Id
                };

                movementItems.Add(movementItem);
            }
            movement.Items = movementItems;

            return Result<MovementDto>.CreateSuccess(movement);
        }

        /// <summary>
        /// Resolves the local warehouse for a synchronized warehouse reference, choosing a branch
        /// by which identifier it carries. Example: with Key "K1", a companyId of "K1" only looks
        /// up by ArticulId. A companyId of "C7" searches by CompanyId "C7" plus ArticulId and
        /// creates the warehouse if it is absent. A blank companyId with orgCode "42" does the same
        /// by OrgCode, and if both are blank the call fails.
        /// </summary>
        private async Task<Result<Warehouse>> GetOrCreateWarehouse(WarehouseDataDto warehouseDataDto)
        {
            var articulId = warehouseDataDto.Id;
            var companyId = warehouseDataDto.CompanyId;
            var orgCode = warehouseDataDto.OrganizationCode;
            var companyName = warehouseDataDto.CompanyName;
            var title = warehouseDataDto.Title;

            // This is string equality, so a null companyId also matches when Key is null, which
            // sends such input down the lookup-only branch.
            if(Key == companyId)
            {
                var warehouse = await _dbContext.Warehouses.FirstOrDefaultAsync(t => t.ArticulId == articulId);
                if (warehouse == null)
                    return Result<Warehouse>.CreateFail($"Склад организации с id {articulId} не существует");
                return Result<Warehouse>.CreateSuccess(warehouse);
            }

            if(!String.IsNullOrWhiteSpace(companyId)){
                var warehouse = await _dbContext.Warehouses.FirstOrDefaultAsync(t => t.CompanyId == companyId && t.ArticulId == articulId);
                if (warehouse == null)
                {
                    warehouse = new Warehouse
                    {
                        ArticulId = articulId,
                        CompanyId = companyId,
                        CompanyName = companyName,
                        Title = title
                    };
                    // The warehouse is saved at once, before Map continues, so the insert does not
                    // wait on the rest of the movement succeeding.
                    _dbContext.Warehouses.Add(warehouse);
                    await _dbContext.SaveChangesAsync();
                }

                return Result<Warehouse>.CreateSuccess(warehouse);
            }
            else if(!String.IsNullOrWhiteSpace(orgCode))
            {
                var warehouse = await _dbContext.Warehouses.FirstOrDefaultAsync(t => t.OrgCode == orgCode && t.ArticulId == articulId);
                if (warehouse == null)
                {
                    warehouse = new Warehouse
                    {
                        ArticulId = articulId,
                        OrgCode = orgCode,
                        CompanyName = companyName,
                        Title = title
                    };
                    _dbContext.Warehouses.Add(warehouse);
                    await _dbContext.SaveChangesAsync();
                }

                return Result<Warehouse>.CreateSuccess(warehouse);
            }

            return Result<Warehouse>.CreateFail("Не удалось найти/создать склад по параметрам " + companyName);
        }

        /// <summary>
        /// Treats a warehouse as local when it names neither a company nor an organization, or when
        /// its company id equals Key. Emptiness is tested with IsNullOrEmpty here but with
        /// IsNullOrWhiteSpace in GetOrCreateWarehouse, so a whitespace-only CompanyId that differs
        /// from Key counts as non-local here, while GetOrCreateWarehouse skips it.
        /// </summary>
        public bool IsWarehouseLocalDesktop(WarehouseDataDto warehouseDataDto)
        {
            if (string.IsNullOrEmpty(warehouseDataDto.CompanyId) && string.IsNullOrEmpty(warehouseDataDto.OrganizationCode))
                return true;

            return Key == warehouseDataDto.CompanyId;
        }
    }
}
