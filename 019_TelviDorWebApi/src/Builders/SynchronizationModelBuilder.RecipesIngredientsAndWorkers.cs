/*
 * Each public method registers a deferred async query in _preparedList under a key made of an
 * entity type, "POST" and SynchronizationModelType.Object. The stored delegate loads the rows
 * whose NeedSync flag is set and projects them into transfer DTOs. Every method here except
 * AddPayedOrderDebts returns without registering anything when IsOnline() is true. The methods
 * only add delegates, so the database is read when a consumer of _preparedList invokes them, not
 * when the Add methods run.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Mapper.V2;
using Microsoft.EntityFrameworkCore;
using OrderDebt = TelviDor.Domain.Entities.OrderDebt;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        /// <summary>
        /// Registers the recipe query, which sends each flagged recipe together with its items.
        /// </summary>
        public void AddRecipes()
        {
            if (IsOnline())
                return;
            _preparedList.Add(new SynchronizationBuilderKey(typeof(Recipe),
                "POST", SynchronizationModelType.Object), async () =>
            {
                // IgnoreQueryFilters lets rows that global filters would hide load too, so the
                // explicit Where clauses decide what is dropped. A recipe passes when each of its
                // product and ingredient links is either absent or points to a row that is not
                // deleted. For example, a recipe with ProductId null and an IngredientId whose
                // ingredient has IsDeleted set is excluded.
                var list = await _dbContext.Recipes.IgnoreQueryFilters()
                    .Include(t => t.RecipeItems).ThenInclude(x => x.Ingredient)
                    .Include(x => x.Product)
                    .Include(x => x.Ingredient)
                    .Where(f => !f.IngredientId.HasValue || (f.Ingredient != null &&
                                                             !f.Ingredient.IsDeleted))
                    .Where(f => !f.ProductId.HasValue || (f.Product != null && !f.Product.IsDeleted))
                    .Where(x => x.NeedSync)
                    .ToListAsync();

                // Items whose ingredient is deleted are left out of RecipeItems. This filter reads
                // f.Ingredient, which is loaded by the ThenInclude above. The outer and inner
                // Select calls are lazy, so the DTOs are built only when the returned sequence is
                // enumerated.
                return list.Select(x => new RecipeDto
                {
                    CreatedAt = x.Created,
                    Id = x.Id,
                    ProductId = x.ProductId,
                    IngredientId = x.IngredientId,
                    PortionYield = x.PortionYield,
                    WriteoffMethod = (int)x.WriteOffMethod,
                    RecipeItems = x.RecipeItems.Where(f => !f.Ingredient.IsDeleted).Select(f => new RecipeItemDto
                    {
                        Id = f.Id,
                        ColdPreparationLoss = f.ColdPreparationLoss,
                        Gross = f.Gross,
                        HotPreparationLoss = f.HotPreparationLoss,
                        IngredientId = f.IngredientId,
                        Net = f.Net,
                        QuantityInPackaging = f.QuantityInPackaging,
                        RecipeId = f.RecipeId,
                        Yield = f.Yield
                    })
                });
            });
        }

        /// <summary>
        /// This registration has no IsOnline check, so payed order debts are queued in both modes.
        /// </summary>
        public void AddPayedOrderDebts()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(PayedOrderDebt),
                "POST", SynchronizationModelType.Object), async () =>
            {
                // PaymentMethod is included because the projection reads only its GuidId, not the
                // numeric key.
                var list = await _dbContext.PayedOrderDebts
                    .Include(t => t.PaymentMethod)
                    .Where(x => x.NeedSync)
                    .ToListAsync();

                return list.Select(x => new PayedOrderDebtDto
                {
                    Amount = x.Amount,
                    CreatedAt = x.Created,
                    OrderDebtId = x.OrderDebtId,
                    WorkerId = x.WorkerId,
                    Id = x.Id,
                    PaymentMethodGuidId = x.PaymentMethod.GuidId,
                    WorkerShiftId = x.WorkerShiftId
                });
            });
        }

        public void AddProviders()
        {
            if (IsOnline())
                return;
            _preparedList.Add(new SynchronizationBuilderKey(typeof(Provider),
                "POST", SynchronizationModelType.Object), async () =>
            {
                // Without IgnoreQueryFilters, any global filter on Providers still limits which
                // flagged rows are sent.
                var list = await this._dbContext.Providers
                    .Where(x => x.NeedSync).ToListAsync();

                return list.Select(x => new ProviderDto
                {
                    Balance = x.Balance,
                    Id = x.Id,
                    IsDeleted = x.IsDeleted,
                    Name = x.Name,
                    OrganizationName = x.OrganizationName,
                    PhoneNumber = x.PhoneNumber
                });
            });
        }

        public void AddIngredients()
        {
            if (IsOnline())
                return;
            _preparedList.Add(new SynchronizationBuilderKey(typeof(Ingredient),
                "POST", SynchronizationModelType.Object), async () =>
            {
                // IgnoreQueryFilters makes flagged ingredients that global filters would hide sync
                // as well, each carrying its IsDeleted value. The Include chain loads category
                // links so that categories can be read without further queries.
                var list = await this._dbContext.Ingredients.IgnoreQueryFilters()
                    .Where(x => x.NeedSync)
                    .Include(t => t.IngredientCategoryIngredients)
                    .ThenInclude(t => t.IngredientCategory)
                    .ToListAsync();

                // An empty result returns a typed empty sequence without building any projection.
                if (!list.Any())
                    return Enumerable.Empty<IngredeintDto>();

                // CategoriesId carries each linked category's ArticulId rather than the category
                // Id, so the receiver matches categories by that value.
                var result = list.Select(ingredient => new IngredeintDto
                {
                    Id = ingredient.Id,
                    IngredientType = ingredient.IngredientType,
                    Title = ingredient.Title,
                    UnitTypeId = ingredient.UnitTypeId,
                    CategoriesId = ingredient.IngredientCategoryIngredients.Select(t =>
                        t.IngredientCategory.ArticulId),
                    IsDeleted = ingredient.IsDeleted,
                    MaxPrice = ingredient.MaxPrice,
                    MinRemainderLimit = ingredient.MinRemainderLimit,
                    UseScalesForInventory = ingredient.UseScalesForInventory,
                    AverageSelfPrice = ingredient.AverageSelfPrice,
                    WeightPerUnitKg = ingredient.WeightPerUnitKg,
                    Barcode = ingredient.BarCode,
                    Icps = ingredient.Icps,
                    PackageCode = ingredient.PackageCode
                });
                return result;
            });
        }

        public void AddIngredientCategories()
        {
            if (IsOnline())
                return;
            _preparedList.Add(new SynchronizationBuilderKey(typeof(IngredientCategory),
                "POST", SynchronizationModelType.Object), async () =>
            {
                var list = await this._dbContext.IngredientCategories
                    .Where(x => x.NeedSync).ToListAsync();

                return list.Select(x => new IngredeintCategoryDto
                {
                    Id = x.Id,
                    IsDeleted = x.IsDeleted,
                    IsActive = x.IsActive,
                    Title = x.Title
                });
            });
        }

        public void AddUnitTypes()
        {
            if (IsOnline())
                return;

            _preparedList.Add(new SynchronizationBuilderKey(typeof(UnitType),
                "POST", SynchronizationModelType.Object), async () =>
            {
                // Unit types are filtered only by NeedSync. Deleted ones reach the DTO through
                // IsDeleted only if no global filter hides them.
                var list = await this._dbContext.UnitTypes.Where(x => x.NeedSync).ToListAsync();

                return list.Select(x => new UnitTypeDto
                {
                    Id = x.Id,
                    Title = x.Title,
                    IsDeleted = x.IsDeleted,
                    SystemUnitType = x.SystemUnitType
                });
            });
        }

        public void AddWorkers()
        {
            if (IsOnline())
                return;

            _preparedList.Add(new SynchronizationBuilderKey(typeof(Worker),
                "POST", SynchronizationModelType.Object), async () =>
            {
                // Permissions are loaded with the workers for use by the MapWorker projection.
                var list = await this._dbContext.Workers
                    .Include(t => t.Permissions)
                    .Where(x => x.NeedSync).ToListAsync();
                // The DTOs are collected eagerly into a list, so the image files are read while
                // the delegate runs rather than when the result is enumerated.
                var result = new List<WorkerDto>();

                foreach (var worker in list)
                {
                    var workerDto = worker.MapWorker();
                    // A null or whitespace ImagePath leaves ImageBytes null. Otherwise forward
                    // slashes become backslashes before the read, so "img/w1.png" is passed on as
                    // "img\w1.png".
                    workerDto.ImageBytes = !string.IsNullOrWhiteSpace(worker.ImagePath)
                        ? GetImageBytes(worker.ImagePath.Replace("/", "\\"))
                        : null;
                    result.Add(workerDto);
                }

                return result;
            });
        }
    }
}
