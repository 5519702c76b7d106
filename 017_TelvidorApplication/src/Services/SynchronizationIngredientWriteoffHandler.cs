/*
 * Applies synchronization messages that write ingredient stock off a warehouse: creating, editing
 * and cancelling a write-off. Each method resolves the message's external ids through ArticulId
 * and adjusts Count on the stock row returned by GetOrCreateIngredientWarehouse. It then commits
 * the write-off and the stock change with one SaveChangesAsync. Create subtracts the written-off
 * amount, cancel adds it back, and edit adds back the old amount before subtracting the new one.
 * In this way the stock row stays in step with each write-off's WriteoffCount.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class SynchronizationIngredientWriteoffHandler : ISynchronizationIngredientWriteoffHandler
    {
        private readonly TelviDorDbContext _dbContext;
        public SynchronizationIngredientWriteoffHandler(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        /// <summary>
        /// A write-off can be cancelled only once. The Canceled status blocks a second cancel,
        /// which would otherwise return the same amount to stock twice.
        /// </summary>
        public async Task<Result<IngredientWriteoff>> CancelWriteoff(SynchronizationCancel synchronizationCancel)
        {
            var adminWorker = await _dbContext.Workers.AsNoTracking().Where(x => !x.IsDeleted).Where(x => x.ArticulId == synchronizationCancel.WorkerId).FirstOrDefaultAsync();
            if (adminWorker == null)
            {
                return Result<IngredientWriteoff>.CreateFail(ErrorCode.NotFound, $"сотрудник с id {synchronizationCancel.WorkerId} не существует");
            }
            var writeOff = await _dbContext.IngredientWriteoffs.FirstOrDefaultAsync(x => x.ArticulId==synchronizationCancel.EntityId);
            if(writeOff == null)
            {
                return Result<IngredientWriteoff>.CreateFail(ErrorCode.NotFound, "Списания не существует");
            }
            if (writeOff.Status ==  WriteoffStatus.Canceled)
            {
                return Result<IngredientWriteoff>.CreateFail(ErrorCode.ValidationError, "Списания уже отменено");
            }
            writeOff.CanceledAt = DateTime.Now;
            writeOff.WorkerCanceledId = adminWorker.Id;
            writeOff.Status = WriteoffStatus.Canceled;
            var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(writeOff.IngredientId, writeOff.WarehouseId.Value);
            // The written-off amount goes back to stock; for example, a count of 10 with a
            // write-off of 3 becomes 13.
            ingredientWarehouse.Count += writeOff.WriteoffCount;
            await _dbContext.SaveChangesAsync();
            return Result<IngredientWriteoff>.CreateSuccess(writeOff);
        }

        public async Task<Result<IngredientWriteoff>> CreateWriteoff(SynchronizationIngredientWriteoff synchronizationIngredientWriteoff)
        {
            var adminWorker = await _dbContext.Workers.AsNoTracking().Where(x => !x.IsDeleted).Where(x => x.ArticulId == synchronizationIngredientWriteoff.WorkerId).FirstOrDefaultAsync();
            if (adminWorker == null)
            {
                return Result<IngredientWriteoff>.CreateFail(ErrorCode.NotFound, $"сотрудник с id {synchronizationIngredientWriteoff.WorkerId} не существует");
            }
            // A stored write-off whose ArticulId equals the message Id means the message was
            // already processed, so it is refused with DataExists.
            var isSuccess = await _dbContext.IngredientWriteoffs.AnyAsync(x => x.ArticulId == synchronizationIngredientWriteoff.Id);
            if (isSuccess)
            {
                return Result<IngredientWriteoff>.CreateFail(ErrorCode.DataExists, "Даннное списание уже было обработано");
            }
            var ingredient = await _dbContext.Ingredients.FirstOrDefaultAsync(x => x.ArticulId == synchronizationIngredientWriteoff.IngredientId);
            if (ingredient == null)
            {
                return Result<IngredientWriteoff>.CreateFail(ErrorCode.NotFound, $"Ингредиента не существует");
            }
            var warehouse = await _dbContext.Warehouses.FirstOrDefaultAsync(t => t.ArticulId == synchronizationIngredientWriteoff.WarehouseId);
            if (warehouse == null)
            {
                return Result<IngredientWriteoff>.CreateFail(ErrorCode.NotFound, $"Склада с id {synchronizationIngredientWriteoff.WarehouseId} не существует");
            }
            // The current self price is stored on the write-off as a snapshot, and 0 is used when
            // none is found.
            var selfPrice = await _dbContext.GetCurrentIngredientSelfPrice(ingredient.Id, warehouse.Id);
            var writeOff = new IngredientWriteoff { 
                ArticulId  = synchronizationIngredientWriteoff.Id,
                Comment  = synchronizationIngredientWriteoff.Comment,
                IngredientId = ingredient.Id,
                Status  = WriteoffStatus.Finished,
                WorkerId = adminWorker.Id,
                WriteoffAt = DateTime.Now,
                WriteoffCount = synchronizationIngredientWriteoff.Count,
                WarehouseId= warehouse.Id,
                IngredientSelfPrice = selfPrice == null? 0:selfPrice.Price

            };
            var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(writeOff.IngredientId, warehouse.Id);
            // Stock is not checked before subtracting, so a count of 2 with a write-off of 5
            // leaves -3.
            ingredientWarehouse.Count -= writeOff.WriteoffCount;
            // The new write-off and the stock change are committed by the same SaveChangesAsync
            // below.
            _dbContext.IngredientWriteoffs.Add(writeOff);
            await _dbContext.SaveChangesAsync();
            return Result<IngredientWriteoff>.CreateSuccess(writeOff);
        }
        /// <summary>
        /// No worker is looked up for an edit.
        /// </summary>
        public async Task<Result<IngredientWriteoff>> EditWriteoff(SynchronizationIngredientWriteoffEditDto dto)
        {
           
            // Cancelled write-offs are refused, since their amount was already returned.
            var writeoff = await _dbContext.IngredientWriteoffs.FirstOrDefaultAsync(t => t.ArticulId == dto.Id);
            if (writeoff == null)
            {
                // This failure carries only a message and no ErrorCode.
                return Result<IngredientWriteoff>.CreateFail($"Списание с id {dto.Id} не существует");
            }
            if (writeoff.Status == WriteoffStatus.Canceled)
            {
                return Result<IngredientWriteoff>.CreateFail(ErrorCode.ValidationError, "Списания уже отменено");
            }
            // Only the difference reaches stock. For example, a count of 10, an old write-off of 3
            // and a new count of 5 give 10 + 3 - 5 = 8.
            var w = await _dbContext.GetOrCreateIngredientWarehouse(writeoff.IngredientId, writeoff.WarehouseId.Value);
            w.Count += writeoff.WriteoffCount;
            w.Count -= dto.Count;
            // The worker, ingredient and warehouse of the write-off stay as they were; only its
            // count and comment change.
            writeoff.WriteoffCount = dto.Count;
            writeoff.Comment = dto.Comment;
            await _dbContext.SaveChangesAsync();
            return Result<IngredientWriteoff>.CreateSuccess(writeoff);


        }
        
    }
}
