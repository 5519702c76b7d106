/*
 * Records incoming ingredient stock (incomes) at a warehouse and cancels them again.
 * CapitializeIncome checks that no accepted movement of the same ingredients was accepted after
 * the income time. It then builds the items, converting packaged quantities into base units, adds
 * them to warehouse counts and raises the provider balance. After saving, it stores the new
 * self-price records under the generated income id and recalculates self prices either inline or
 * through the fire-and-forget service. CancelIncome reverses the warehouse counts, the self-price
 * records and the provider balance, marks the income canceled and queues the same recalculations.
 * All writes go through the one injected DbContext, so the order of the SaveChangesAsync calls
 * matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Price;
using Telvidor.Application.Common;
using Telvidor.Application.Extensions;
using Telvidor.Application.Contract.Services.Inventory;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Telvidor.Application.Services
{
    public class IncomeService : IIncomeService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IIngredientPriceCalculator _ingredientPriceCalculator;
        private readonly IProductPriceCalculator _productPriceCalculator;
        /// <summary>
        /// Background work runs inside a scope handed to the delegate, and the lambdas resolve
        /// their own calculators from that scope instead of using the injected fields.
        /// </summary>
        private readonly IFireAndForgetService _fireAndForgetService;

        public IncomeService(TelviDorDbContext dbContext, IIngredientPriceCalculator ingredientPriceCalculator,
            IProductPriceCalculator productPriceCalculator, IFireAndForgetService fireAndForgetService)
        {
            _dbContext = dbContext;
            _ingredientPriceCalculator = ingredientPriceCalculator;
            _productPriceCalculator = productPriceCalculator;
            _fireAndForgetService = fireAndForgetService;
        }

        /// <summary>
        /// Steps, in order: validate, build items and the self-price input, add the income, update
        /// stock and provider, save, add self-price rows that need the saved income id, save again,
        /// then recalculate. A failed validation returns before anything is tracked or saved.
        /// </summary>
        public async Task<Result<Income>> CapitializeIncome(IncomeDto incomeDto)
        {
            var validation = await ValidateCreatingIncome(incomeDto);

            if (!validation.IsSuccess)
            {
                return Result<Income>.CreateFail(validation.Message);
            }

            // Lines with Quantity <= 0 are dropped, and IncomedQuantity is in base units: 3 packs
            // with coefficient 12 give Quantity 3 and IncomedQuantity 36.
            var items = await ToIncomeItems(incomeDto.IncomeItems, incomeDto.WorkerId);
            // The income has no id yet, so the self-price input is built with model id 0; the
            // calculator's records are linked to the real id after the first save.
            var ingredientIncome = await ToIngredientIncome(incomeDto);
            var ingredientSelfPrices = await _ingredientPriceCalculator.CreateNewIngredientSelfPrice(ingredientIncome);

            var income = new Income
            {
                Created = incomeDto.Created,
                Title = incomeDto.Title,
                WorkerId = incomeDto.WorkerId,
                IncomeItems = items.ToList(),
                IncomeStatus = IncomeStatus.Active,
                ProviderId = incomeDto.ProviderId == 0 ? null : incomeDto.ProviderId,
                WarehouseId = incomeDto.WarehouseId,
                ArticulId = incomeDto.ArticulId,
                DidoxDocument = incomeDto.Didox == null ? null : new DidoxDocument()
                {
                    DidoxId = incomeDto.Didox.DidoxId,
                    ArticulId = incomeDto.Didox.Id,
                    HasMarking = incomeDto.Didox.HasMarking,
                    Name = incomeDto.Didox.Name
                }
            };
            _dbContext.Incomes.Add(income);

            // Runs after Add, so it changes tracked items: it overwrites IncomedQuantity and
            // IngredientMaxPrice and raises warehouse counts, all saved by the next
            // SaveChangesAsync.
            await HandleWarehouse(income);

            if (incomeDto.ProviderId is not null and > 0)
            {
                var provider =
                    await _dbContext.Providers.FirstOrDefaultAsync(t =>
                        t.Id == incomeDto.ProviderId);
                // The amount is IncomedQuantity × Price per item: items 36 × 2 and 10 × 5 add 122
                // to the balance.
                provider.Balance += income.IncomeItems.Sum(f => f.IncomedQuantity * f.Price);
            }

            // This first save assigns income.Id, which the self-price records below and the
            // background recalculation read.
            await _dbContext.SaveChangesAsync();

            // Only records with Id 0 are added here; records with other ids are not added by this
            // loop.
            foreach (var selfPrice in ingredientSelfPrices.Where(x => x.Id == 0))
            {
                selfPrice.ModelId = income.Id;
                _dbContext.IngredientSelfPrices.Add(selfPrice);
            }

            await _dbContext.SaveChangesAsync();

            // When IncomeBackDate() is false, recalculation is awaited before returning; otherwise
            // a longer chain runs in the background and the caller gets its result without waiting
            // for it.
            if (!income.IncomeBackDate())
            {
                // Ingredient ids come from every DTO line, including lines with Quantity <= 0 that
                // were not stored as items.
                await _ingredientPriceCalculator.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(incomeDto.IncomeItems
                    .Select(x => x.IngredientId));

                await _productPriceCalculator.CalculateAndSetProductSelfPriceToOrderItems(incomeDto.Created, incomeDto.IncomeItems
                    .Select(x => x.IngredientId));
            }
            else
            {
                // The chain runs in order: per-ingredient self prices from the income time on this
                // warehouse, averages and recipes, semi-products, product self prices on order
                // items, inventory recalculation by income id, then order outcomes. It captures
                // income and incomeDto, so income.Id is already set.
                _fireAndForgetService.Execute(async (scope) =>
                {
                    // Resolve the services you need by using the scope's ServiceProvider
                    var ingredeintSelfPriceService = scope.ServiceProvider.GetRequiredService<IIngredientPriceCalculator>();
                    var productSelfPriceService = scope.ServiceProvider.GetRequiredService<IProductPriceCalculator>();
                    var inventoryService = scope.ServiceProvider.GetRequiredService<IInventoryRecalculation>();
                    var orderOutcomeService = scope.ServiceProvider.GetRequiredService<IOrderOutcomeSelfPriceCalculator>();


                    // WarehouseId.Value needs a warehouse on the income; ids here come only from
                    // stored items, unlike the DTO-based lists in the following calls.
                    await ingredeintSelfPriceService.UpdateIngredientsSelfPrices(incomeDto.Created, income.WarehouseId.Value,
                        income.IncomeItems.Select(t => t.IngredientId));

                    await ingredeintSelfPriceService.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(incomeDto.IncomeItems
                        .Select(x => x.IngredientId));

                    await ingredeintSelfPriceService.UpdateSemiProductSelfPrices(incomeDto.Created, income.WarehouseId.Value,
                        income.IncomeItems.Select(t => t.IngredientId));

                    await productSelfPriceService.CalculateAndSetProductSelfPriceToOrderItems(incomeDto.Created,
                        incomeDto.IncomeItems
                        .Select(x => x.IngredientId));

                    await inventoryService.RecalucateWhenIncomeCreated(income.Id);

                    await orderOutcomeService.HandleOrderOutcomes(incomeDto.Created, incomeDto.IncomeItems
                        .Select(x => x.IngredientId));


                });
            }

            return Result<Income>.CreateSuccess(income);
        }

        /// <summary>
        /// Fails when any accepted movement with AcceptedAt later than the income's Created time
        /// moves at least one of the income's ingredients. With an income at 10:00 and a movement
        /// of the same ingredient accepted at 11:00, the result carries MovementExist and a message
        /// showing the income time as dd.MM HH:mm.
        /// </summary>
        private async Task<Result> ValidateCreatingIncome(IncomeDto incomeDto)
        {
            var ingredientsIdList = incomeDto.IncomeItems.Select(t => t.IngredientId).ToArray();

            if (await _dbContext.Movements.Where(x => x.Status == MovementStatus.Accepted)
                .Where(x => x.AcceptedAt.Value > incomeDto.Created)
                .Where(x => x.MovementItems.Any(t =>
                    ingredientsIdList.Any(id => id == t.IngredientId)))
                .AnyAsync())
            {
                return Result.CreateFail(Constants.MovementExist,
                    $"Уже были перемещения после {incomeDto.Created:dd.MM HH:mm}, измените время прихода");
            }

            return Result.Success;
        }

        /// <summary>
        /// For each item, the target is the ingredient-warehouse record from
        /// GetOrCreateIngredientWarehouse, and the count grows by the base-unit quantity. Two lines
        /// for the same ingredient each add their own quantity.
        /// </summary>
        private async Task HandleWarehouse(Income income)
        {
            foreach (var incomeItem in income.IncomeItems)
            {
                // Loaded without tracking only to read MaxPrice, which replaces the
                // MaxIngredientPrice copied from the DTO.
                var ingredient = await _dbContext.Ingredients.AsNoTracking()
                    .FirstOrDefaultAsync(x => x.Id == incomeItem.IngredientId);

                //Обновляем кол-во на складе
                var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(incomeItem.IngredientId,
                    income.WarehouseId.Value);

                var quantity = incomeItem.Quantity;
                // A packing id of 0 was already stored as null by ToIncomeItems, so only a
                // positive id rescales the quantity.
                if (incomeItem.IngredientPackingId.HasValue)
                {
                    if (incomeItem.IngredientPackingId.Value > 0)
                    {
                        // FindAsync first looks among entities already tracked by this context
                        // before querying.
                        var packing = await _dbContext.IngredientPackings.FindAsync(incomeItem.IngredientPackingId);
                        quantity = packing.Coefficient * quantity;
                    }

                }

                incomeItem.IncomedQuantity = quantity;
                incomeItem.IngredientMaxPrice = ingredient.MaxPrice;
                ingredientWarehouse.Count += quantity;
            }
        }


        /// <summary>
        /// Same shape as creation, reversed: validate, subtract stock, delete this income's
        /// self-price records, mark it canceled, lower the provider balance, save once, then queue
        /// recalculation. A validation failure passes both its error code and its message to the
        /// caller.
        /// </summary>
        public async Task<Result<Income>> CancelIncome(int incomeId, int workerId)
        {
            var result = await ValidateCanceledIncome(incomeId, workerId);

            if (!result.IsSuccess)
            {
                return Result<Income>.CreateFail(result.ErrorCode, result.Message);
            }

            // The income was loaded without tracking, so it is attached further down by setting
            // its state explicitly.
            var income = result.Value;

            //Список СС по приходу для удаления
            var ingredientSelfPrice = await _dbContext.IngredientSelfPrices.Where(x =>
                x.ModelId == incomeId && x.ModelType == IngredientSelfPriceModelType.Income).ToListAsync();

            foreach (var incomeItem in income.IncomeItems)
            {
                var warehouse = await _dbContext.GetOrCreateIngredientWarehouse(incomeItem.IngredientId, income.WarehouseId.Value);
                warehouse.LastUpdated = DateTime.Now;
                // Quantity is recomputed from the packing coefficient whenever a packing id is
                // stored, matching the conversion HandleWarehouse applied on creation.
                var quantity = incomeItem.Quantity;
                if (incomeItem.IngredientPackingId is not null)
                {
                    var packing = await _dbContext.IngredientPackings.FindAsync(incomeItem.IngredientPackingId);
                    quantity = packing.Coefficient * quantity;
                }
                warehouse.Count -= quantity;
            }

            _dbContext.IngredientSelfPrices.RemoveRange(ingredientSelfPrice);

            income.CanceledAt = DateTime.Now;
            income.WorkerCanceledId = workerId;
            income.IncomeStatus = IncomeStatus.Canceled;

            // Attaches the untracked income as Modified so the cancel fields are written; its
            // items keep their current state.
            _dbContext.Entry(income).State = EntityState.Modified;

            if (income.ProviderId is not null and > 0)
            {
                var provider =
                    await _dbContext.Providers.FirstOrDefaultAsync(t =>
                        t.Id == income.ProviderId);
                // Mirrors the creation formula, IncomedQuantity × Price summed over items, so the
                // same amount is taken off.
                provider.Balance -= income.IncomeItems.Sum(f => f.IncomedQuantity * f.Price);
            }

            await _dbContext.SaveChangesAsync();

            // Always queued after a successful cancel. The self-price update, averages, product
            // self price and semi-product steps run in a different order than the background chain
            // in CapitializeIncome.
            _fireAndForgetService.Execute(async (scope) =>
            {
                // Resolve the services you need by using the scope's ServiceProvider
                var orderOutcomeService = scope.ServiceProvider.GetRequiredService<IOrderOutcomeSelfPriceCalculator>();
                var ingredeintSelfPriceService = scope.ServiceProvider.GetRequiredService<IIngredientPriceCalculator>();
                var productSerlfProceService = scope.ServiceProvider.GetRequiredService<IProductPriceCalculator>();
                var inventoryRecalculation = scope.ServiceProvider.GetRequiredService<IInventoryRecalculation>();


                await ingredeintSelfPriceService.UpdateIngredientsSelfPrices(income.Created, income.WarehouseId.Value,
                    income.IncomeItems.Select(t => t.IngredientId));

                await ingredeintSelfPriceService.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(income.IncomeItems
                    .Select(x => x.IngredientId));

                await productSerlfProceService.CalculateAndSetProductSelfPriceToOrderItems(income.Created,
                    income.IncomeItems
                    .Select(x => x.IngredientId));

                await ingredeintSelfPriceService.UpdateSemiProductSelfPrices(income.Created, income.WarehouseId.Value,
                    income.IncomeItems.Select(t => t.IngredientId));

                await inventoryRecalculation.RecalculateWhenIncomeCanceled(incomeId);

                await orderOutcomeService.HandleOrderOutcomes(income.Created, income.IncomeItems
                    .Select(x => x.IngredientId));
            });
            return Result<Income>.CreateSuccess(income);
        }

        /// <summary>
        /// Loads the income with its items without tracking. It fails if the income is missing (no
        /// error code), already canceled, or the worker is missing; the last case reuses the
        /// IncomeCanceled code. It also fails with IngredientMove when an accepted movement of its
        /// ingredients was accepted after the income's Created time.
        /// </summary>
        private async Task<Result<Income>> ValidateCanceledIncome(int incomeId, int workerId)
        {
            var income = await _dbContext.Incomes.AsNoTracking()
                .Include(x => x.IncomeItems).FirstOrDefaultAsync(x => x.Id == incomeId);

            if (income == null)
            {
                return Result<Income>.CreateFail($"Приход с id {incomeId} не существует");
            }

            if (income.IncomeStatus == IncomeStatus.Canceled)
            {
                return Result<Income>.CreateFail(ErrorCode.IncomeCanceled, $"Приход уже был отменен");
            }

            //check worker exists
            var worker = await _dbContext.Workers.AsNoTracking().FirstOrDefaultAsync(x => x.Id == workerId);

            if (worker == null)
            {
                return Result<Income>.CreateFail(ErrorCode.IncomeCanceled, $"Сотрудник с id {workerId} не существует");
            }


            var ingredientsIdList = income.IncomeItems.Select(t => t.IngredientId).ToArray();

            if (await _dbContext.Movements.Where(x => x.Status == MovementStatus.Accepted)
                .Where(x => x.AcceptedAt.Value > income.Created)
                .Where(x => x.MovementItems.Any(t =>
                    ingredientsIdList.Any(id => id == t.IngredientId)))
                .AnyAsync())
            {
                return Result<Income>.CreateFail(ErrorCode.IngredientMove, $"Уже были перемещения");
            }

            return Result<Income>.CreateSuccess(income);
        }

        /// <summary>
        /// Builds the calculator input from positive-quantity lines only, keeping each line's Id,
        /// Quantity, IngredientId and Price. Count is replaced with Quantity × packing coefficient
        /// when PackagingId is positive: 3 packs of 12 give Count 36.
        /// </summary>
        private async Task<IngredientIncome> ToIngredientIncome(IncomeDto incomeDto)
        {
            var ingredientIncome =
                new IngredientIncome(0, incomeDto.Created, incomeDto.WarehouseId, IngredientSelfPriceModelType.Income);

            foreach (var item in incomeDto.IncomeItems.Where(t => t.Quantity > 0))
            {
                var ingredientIncomeItem = new IngredientIncomeItem(item.Id, item.Quantity, item.IngredientId, item.Price);
                if (item.PackagingId is not null)
                {
                    if (item.PackagingId.Value > 0)
                    {
                        var packing = await _dbContext.IngredientPackings.FindAsync(item.PackagingId);
                        ingredientIncomeItem.Count = packing.Coefficient * item.Quantity;
                    }
                }
                ingredientIncome.IngredientIncomeItems.Add(ingredientIncomeItem);
            }

            return ingredientIncome;
        }

        /// <summary>
        /// Quantity keeps the entered amount, while IncomedQuantity holds the base-unit amount; a
        /// PackagingId of 0 becomes null, and a Mark is created only when the DTO has one.
        /// </summary>
        private async Task<IEnumerable<IncomeItem>> ToIncomeItems(IEnumerable<IncomeItemDto> incomeItemDtos,
            int workerId)
        {
            var incomeItems = new List<IncomeItem>();

            foreach (var incomeItemDto in incomeItemDtos.Where(t => t.Quantity > 0))
            {
                var quantity = incomeItemDto.Quantity;
                if(incomeItemDto.PackagingId is not null)
                {
                    if(incomeItemDto.PackagingId.Value > 0)
                    {
                        // A missing packing row leaves packing null, so the coefficient read needs
                        // the id to exist.
                        var packing = await _dbContext.IngredientPackings.FirstOrDefaultAsync(f => f.Id == incomeItemDto.PackagingId);

                        quantity = packing.Coefficient * quantity;
                    }
                    
                }
                var incomeItem = new IncomeItem
                {
                    Price = incomeItemDto.Price, 
                    Quantity = incomeItemDto.Quantity, 
                    Id = incomeItemDto.Id,
                    IngredientId = incomeItemDto.IngredientId,
                    WorkerId = workerId,
                    IngredientPackingId = incomeItemDto.PackagingId == 0 ?  null : incomeItemDto.PackagingId,
                    ArticulId = incomeItemDto.ArticulId,
                    VatRate = incomeItemDto.VatRate,
                    IngredientMaxPrice = incomeItemDto.MaxIngredientPrice,
                    IncomedQuantity = quantity,
                    Mark = incomeItemDto.Mark is null ? null : new Mark
                    {
                        Kiz = incomeItemDto.Mark.Kiz,
                        Nomupak = incomeItemDto.Mark.Nomupak,
                        ProductType = incomeItemDto.Mark.ProductType
                    },
                };

                incomeItems.Add(incomeItem);
            }

            return incomeItems;
        }


    }
}
