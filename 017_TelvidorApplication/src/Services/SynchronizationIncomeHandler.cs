/*
 * Turns synchronization messages about goods income into stored incomes, and cancels them.
 * CreateNewIncome first runs ValidateNewIncome, which matches the message's external ids
 * (warehouse, worker, provider, and through MapItems each ingredient and packing) against
 * ArticulId and builds an IncomeDto that holds local Ids. Only a valid DTO is passed on to
 * IIncomeService.CapitializeIncome. CancelIncome resolves the income and the worker the same way
 * and hands their local Ids to IIncomeService.CancelIncome. A failed lookup is returned as a
 * failed Result, and the first failed check ends the call.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Telvidor.Application.Services
{
    internal class SynchronizationIncomeHandler:ISynchronizationIncomeHandler
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IIncomeService _incomeService;
        public SynchronizationIncomeHandler(TelviDorDbContext dbContext, IIncomeService incomeService)
        {
            _dbContext = dbContext;
            _incomeService = incomeService;
        }

        /// <summary>
        /// Validation failures keep their ErrorCode, while a failed capitalization is rebuilt from
        /// its message alone. A successful result is returned as the income service gave it.
        /// </summary>
        public async Task<Result<Income>> CreateNewIncome(SynchronizationIncome synchronizationIncome)
        {
            var validateResult = await ValidateNewIncome(synchronizationIncome);
            if (!validateResult.IsSuccess)
            {
                return Result<Income>.CreateFail(validateResult.ErrorCode, validateResult.Message);
            }
            var result = await _incomeService.CapitializeIncome(validateResult.Value);
            if (!result.IsSuccess)
            {
                return Result<Income>.CreateFail(result.Message);
            }
            return result;
        }
        /// <summary>
        /// Each lookup compares a message id with ArticulId, and the DTO stores the local Id
        /// instead. For example, WarehouseId 7 finds the warehouse whose ArticulId is 7 and puts
        /// that row's Id into WarehouseId. The checks run in this order: warehouse, items,
        /// duplicate income, worker, provider.
        /// </summary>
        private async Task<Result<IncomeDto>> ValidateNewIncome(SynchronizationIncome synchronizationIncome)
        {

            var warehouse = await _dbContext.Warehouses.FirstOrDefaultAsync(t => t.ArticulId == synchronizationIncome.WarehouseId);
            if(warehouse == null)
            {
                return Result<IncomeDto>.CreateFail($"Склад с id {synchronizationIncome.WarehouseId} не существует");
            }
            var incomeItemsResult = await MapItems(synchronizationIncome);
            if (!incomeItemsResult.IsSuccess)
            {
                return Result<IncomeDto>.CreateFail(incomeItemsResult.ErrorCode, incomeItemsResult.Message);
            }
            // Only workers not marked deleted count. The null check comes after the duplicate
            // check, so a repeated income reports DataExists even when the worker is unknown.
            var adminWorker = await _dbContext.Workers.AsNoTracking().Where(x => !x.IsDeleted).FirstOrDefaultAsync(x => x.ArticulId == synchronizationIncome.WorkerId);
            // An income whose ArticulId equals the message Id is already stored, so the same
            // message is not capitalized twice.
            var isIncomeAlreadyExists = await _dbContext.Incomes.AnyAsync(x => x.ArticulId == synchronizationIncome.Id);
            if (isIncomeAlreadyExists)
            {
                return Result<IncomeDto>.CreateFail(ErrorCode.DataExists, "данный приход уже был обработан");
            }
            if (adminWorker == null)
            {
                return Result<IncomeDto>.CreateFail(ErrorCode.NotFound, $"сотрудник с { synchronizationIncome.WorkerId} не существует");
            }
            Provider provider = null;
            // A missing, zero or negative ProviderId means the income has no provider, and
            // ProviderId in the DTO stays null.
            if (synchronizationIncome.ProviderId != null && synchronizationIncome.ProviderId > 0)
            {
                provider = await _dbContext.Providers.FirstOrDefaultAsync(x => x.ArticulId == synchronizationIncome.ProviderId.Value);
                if (provider == null)
                {
                    provider = new Provider
                    { Name = synchronizationIncome.Provider.Name,
                      Balance = synchronizationIncome.Provider.Balance,
                      CreatedAt = System.DateTime.Now,
                      PhoneNumber = synchronizationIncome.Provider.PhoneNumber,
                      OrganizationName = synchronizationIncome.Provider.OrganizationName,
                      ArticulId = synchronizationIncome.Provider.Id
                    };
                    // The new provider is saved here, before the income exists, so it is stored
                    // before the DTO below reads provider?.Id.
                    _dbContext.Providers.Add(provider);
                    await _dbContext.SaveChangesAsync();
                }
                else
                {
                    // The existing provider was queried with tracking, so these edits stay pending
                    // on the context; this method does not save them.
                    provider.Name = synchronizationIncome.Provider.Name;
                    provider.Balance = synchronizationIncome.Provider.Balance;
                    provider.OrganizationName = synchronizationIncome.Provider.OrganizationName;
                    provider.PhoneNumber = synchronizationIncome.Provider.PhoneNumber;
                }
            }
            var income = new IncomeDto
            {
                ArticulId = synchronizationIncome.Id,
                Created = synchronizationIncome.CreatedAt,
                ProviderId = provider?.Id,
                Title = synchronizationIncome.Title,
                WorkerId = adminWorker.Id,
                WarehouseId = warehouse.Id,
                IncomeItems = incomeItemsResult.Value
            };
            return Result<IncomeDto>.CreateSuccess(income);
        }
        /// <summary>
        /// The income and a non-deleted worker are looked up by ArticulId only to get their local
        /// Ids. The result of IIncomeService.CancelIncome is returned unchanged.
        /// </summary>
        public async Task<Result<Income>> CancelIncome(SynchronizationCancel synchronizationCancel)
        {
            var income = await _dbContext.Incomes.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == synchronizationCancel.EntityId);
            if (income == null)
            {
                return Result<Income>.CreateFail(ErrorCode.NotFound, $"Прихода с {synchronizationCancel.EntityId} не существует");
            }
            var worker = await _dbContext.Workers.AsNoTracking().Where(x => !x.IsDeleted).FirstOrDefaultAsync(x => x.ArticulId == synchronizationCancel.WorkerId);
            if (worker == null)
            {
                return Result<Income>.CreateFail(ErrorCode.NotFound, $"Сотрудник с Id {synchronizationCancel.WorkerId} не существует");
            }
            var result = await _incomeService.CancelIncome(income.Id, worker.Id);
            return result;
        }
        /// <summary>
        /// Items are resolved in order, and the first unknown ingredient or packing fails the whole
        /// income. An empty item list gives a successful empty result.
        /// </summary>
        public async Task<Result<IEnumerable<IncomeItemDto>>> MapItems(SynchronizationIncome synchronizationIncome)
        {
            List<IncomeItemDto> result = new List<IncomeItemDto>();
            foreach (var item in synchronizationIncome.IncomeItems)
            {
                var ingredinet = await _dbContext.Ingredients.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);
                if(ingredinet == null)
                {
                    return Result<IEnumerable<IncomeItemDto>>.CreateFail(ErrorCode.NotFound, $"ингредиента не существует {item.IngredientId}");
                }
                IngredientPacking packing = null;

                // A null, zero or negative PackingId means the item has no packing, and
                // PackagingId is left null.
                if(item.PackingId != null && item.PackingId > 0)
                {
                    packing = await _dbContext.IngredientPackings.AsNoTracking().FirstOrDefaultAsync(x => x.ArticulId == item.PackingId);
                    if (packing == null)
                    {
                        return Result<IEnumerable<IncomeItemDto>>.CreateFail(ErrorCode.NotFound, $"Фасовки не существует {item.PackingId}");
                    }
                }
                // Quantity comes from the message Count, Price is copied as given, and ArticulId
                // keeps the item's external id.
                result.Add(new IncomeItemDto { 
                    ArticulId = item.Id,
                    IngredientId = ingredinet.Id,
                    PackagingId = packing?.Id,
                    Quantity = item.Count,
                    Price = item.Price
                });
            }
            return Result<IEnumerable<IncomeItemDto>>.CreateSuccess(result);
        }
    }
}
