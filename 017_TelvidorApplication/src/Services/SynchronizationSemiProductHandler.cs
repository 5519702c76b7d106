/*
 * Turns synchronized semi-product creation batches into local containers and cancels them,
 * translating external ArticulId values into local ids before calling the semi-product creation
 * service. AcceptSemiProduct first resolves the administering worker. Map then resolves both
 * warehouses and each ingredient in the batch and builds a SemiProductContainerDto marked as
 * accepted, which ManageSemiProduct processes. CancelSemiProductCreation resolves the worker and
 * the stored container, then asks the service to cancel by local ids. Unlike the movement path,
 * warehouses here must already exist and are never created.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class SynchronizationSemiProductHandler : ISynchronizationSemiProductHandler
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ISemiProductCreationService _semiProductCreationService;

        public SynchronizationSemiProductHandler(TelviDorDbContext dbContext, ISemiProductCreationService semiProductCreationService)
        {
            _dbContext = dbContext;
            _semiProductCreationService = semiProductCreationService;
        }
        public async Task<Result<SemiProductCreationContainer>> AcceptSemiProduct(SynchronizationSemiProductContainer synchronizationSemiProductContainer)
        {
            // The worker is checked before mapping, so an unknown or soft-deleted worker fails
            // before any warehouse or ingredient lookup runs.
            var adminWorker = await _dbContext.Workers.AsNoTracking()
                .Where(x=> !x.IsDeleted)
                .Where(x => x.ArticulId == synchronizationSemiProductContainer.WorkerId).FirstOrDefaultAsync();

            if (adminWorker == null)
                return Result<SemiProductCreationContainer>.CreateFail(ErrorCode.NotFound, $"админ сотрудника c id {synchronizationSemiProductContainer.WorkerId} не существует");

            var containerResult = await Map(synchronizationSemiProductContainer);

            // Both the error code and the message from Map are carried over.
            if (!containerResult.IsSuccess)
                return Result<SemiProductCreationContainer>.CreateFail(containerResult.ErrorCode, containerResult.Message);

            // ManageSemiProduct returns the entity directly, and whatever it returns is wrapped as
            // success; this step produces no failure result.
            var entitiy = await _semiProductCreationService.ManageSemiProduct(containerResult.Value, adminWorker.Id);

            return Result<SemiProductCreationContainer>.CreateSuccess(entitiy);
        }

        /// <summary>
        /// Builds the container DTO in local ids. Both warehouses are looked up by ArticulId only,
        /// with no company or organization filter, and a missing one fails the mapping.
        /// </summary>
        private async Task<Result<SemiProductContainerDto>> Map(SynchronizationSemiProductContainer synchronizationSemiProductContainer)
        {
            var fromWarehouse = await _dbContext.Warehouses.FirstOrDefaultAsync(t => t.ArticulId == synchronizationSemiProductContainer.FromWarehouseId);
            if (fromWarehouse == null)
                return Result<SemiProductContainerDto>.CreateFail(ErrorCode.NotFound, $"Склад c id {synchronizationSemiProductContainer.FromWarehouseId} не существует");
            var toWarehouse = await _dbContext.Warehouses.FirstOrDefaultAsync(t => t.ArticulId == synchronizationSemiProductContainer.ToWarehouseId);
            if (toWarehouse == null)
                return Result<SemiProductContainerDto>.CreateFail(ErrorCode.NotFound, $"Склад c id {synchronizationSemiProductContainer.ToWarehouseId} не существует");
            // Accept is always true for synchronized containers, AcceptedDate comes from the
            // incoming Date, and the creation list starts empty and is filled below.
            var container = new SemiProductContainerDto
            {
                AcceptedDate = synchronizationSemiProductContainer.Date,
                SemiProductCreations = new List<SemiProductCreationDto>(),
                ArticulId = synchronizationSemiProductContainer.Id,
                Accept = true,
                FromWarehouseId = fromWarehouse.Id,
                ToWarehouseId = toWarehouse.Id
            };

            // Each creation's own IngredientId is resolved first, and its Count becomes
            // ContainerQuantity. The first unresolved ingredient, at either level, fails the whole
            // container.
            foreach (var synchronizationSemiProductCreation in synchronizationSemiProductContainer.SemiProductCreations)
            {
                var ingredient = await _dbContext.Ingredients.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == synchronizationSemiProductCreation.IngredientId);
                if (ingredient == null)
                    return Result<SemiProductContainerDto>.CreateFail(ErrorCode.NotFound, $"ингредиент c id {synchronizationSemiProductCreation.IngredientId} не существует");

                var semiItem = new SemiProductCreationDto
                {
                    ArticulId = synchronizationSemiProductCreation.Id,
                    ContainerQuantity = synchronizationSemiProductCreation.Count,
                    IngredientId = ingredient.Id,
                    SemiProductCreationItems = new List<SemiProductCreationItemDto>()
                };

                foreach (var item in synchronizationSemiProductCreation.Items)
                {
                    // The ingredient variable is reused for each consumed item. Example: an item
                    // with Count 3 and RecipeConsumeCount 1.5 yields TotalCount 3 and RecipeCount
                    // 1.5.
                    ingredient = await _dbContext.Ingredients.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);
                    if (ingredient == null)
                        return Result<SemiProductContainerDto>.CreateFail(ErrorCode.NotFound, $"ингредиент c id {item.IngredientId} не существует");
                    semiItem.SemiProductCreationItems.Add(new SemiProductCreationItemDto
                    {
                        ArticulId = item.Id,
                        TotalCount = item.Count,
                        IngredientId = ingredient.Id,
                        RecipeCount = item.RecipeConsumeCount
                    });
                }

                container.SemiProductCreations.Add(semiItem);
            }

            return Result<SemiProductContainerDto>.CreateSuccess(container);
        }

        public async Task<Result<SemiProductCreationContainer>> CancelSemiProductCreation(SynchronizationCancel synchronizationCancel)
        {
            var adminWorker = await _dbContext.Workers.AsNoTracking()
                .Where(x=> !x.IsDeleted)
                .Where(x => x.ArticulId == synchronizationCancel.WorkerId).FirstOrDefaultAsync();

            if (adminWorker == null)
                return Result<SemiProductCreationContainer>.CreateFail(ErrorCode.NotFound, $"админ сотрудника c id {synchronizationCancel.WorkerId} не существует");

            // Matched by ArticulId, the external id; the local Id found here is what
            // CancelCreation receives.
            var container = await _dbContext.SemiProductCreationContainers.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == synchronizationCancel.EntityId);

            if (container == null)
                return Result<SemiProductCreationContainer>.CreateFail(ErrorCode.NotFound, $"Создание полуфабриактов c id {synchronizationCancel.EntityId} не существует");
                
            var entitiyResult = await _semiProductCreationService.CancelCreation(container.Id, adminWorker.Id);

            // Unwraps the service result, passing on its value on success or its error code and
            // message on failure.
            return entitiyResult.IsSuccess ? Result<SemiProductCreationContainer>.CreateSuccess(entitiyResult.Value)
                : Result<SemiProductCreationContainer>.CreateFail(entitiyResult.ErrorCode, entitiyResult.Message);
        }
    }
}
