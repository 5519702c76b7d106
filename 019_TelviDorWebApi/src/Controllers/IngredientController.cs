using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Extensions;
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    public partial class IngredientController : BaseController
    {
        private readonly ILogger<IngredientController> _logger;
        private readonly IRecipeService _recipeService;
        private readonly TelviDorDbContext _dbContext;

        public IngredientController(
            ILogger<IngredientController> logger,
            IRecipeService recipeService,
            TelviDorDbContext dbContext)
        {
            _logger = logger;
            _recipeService = recipeService;
            _dbContext = dbContext;
        }

#if false // other version (IngredientDto.BarCode/ArticulCode/CategoryIds, Product.Recipes/UnitType); GET ingredient/ is served by GetPagedInstances in IngredientController.PagedList.cs
        [HttpGet]
        public async Task<PaginationObject<IngredientDto>> GetIngredients(
            int currentPage,
            int pageSize,
            int categoryId = 0,
            int type = -1,
            string searchingString = null)
        {
            // This query is built here but never run.
            var selfPrices = _dbContext.IngredientSelfPrices
                .GroupBy(s => s.IngredientId)
                .Select(s => s.Max(x => x.CreatedOn));

            // Ingredients are listed from their income items rather than from the Ingredients
            // table, so an ingredient appears only after it has at least one income item on a
            // non-deleted income. Grouping by IngredientId then collapses these to one row per
            // ingredient.
            var incomeQuery = _dbContext
                .IncomeItems
                .Where(r => !r.Income.IsDeleted)
                .OrderBy(s => s.Income.SealingDate);

            var recipeQuery = _dbContext.Recipes.Where(s => s.ProductId.HasValue);

            // The search text is upper-cased once here and each column is upper-cased in the
            // query, which makes the match case-insensitive. Ingredients match on title, package
            // code, bar code, or the title or bar code of a packing. Products match on title only.
            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                searchingString = searchingString.ToUpperInvariant();
                incomeQuery = incomeQuery
                    .Where(t =>
                        t.Ingredient.Title.ToUpper().Contains(searchingString)
                        || t.Ingredient.PackageCode.ToUpper().Contains(searchingString)
                        || t.Ingredient.BarCode.ToUpper().Contains(searchingString)
                        || t.Ingredient.IngredientPackings.Any(s =>
                            (s.BarCode != null && s.BarCode.ToUpper().Contains(searchingString))
                            || s.Title.ToUpper().Contains(searchingString)));

                    recipeQuery = recipeQuery
                        .Where(r => r.Product.Title.ToUpper().Contains(searchingString))
                        .Where(r => r.Product.Recipes.Any());
            }

            // A categoryId of 0 or below turns the category filter off. A positive value keeps
            // only rows linked to that category, on the ingredient side or the product side.
            if (categoryId > 0)
            {
                incomeQuery = incomeQuery
                    .Where(r =>
                        r.Ingredient.IngredientCategoryIngredients.Any(s => s.IngredientCategoryId == categoryId));
                recipeQuery = recipeQuery
                    .Where(r =>
                        r.Product.IngredientCategoryProducts.Any(s => s.IngredientCategoryId == categoryId));
            }

            IQueryable<IngredientDto> projection = null;

            // Type 0 lists only ingredients, type 1 lists only products that have recipes, and any
            // other value, including the default of -1, lists both.
            switch (type)
            {
                case 0:
                    // UnitPrice is the tax-inclusive unit price from the income item with the
                    // latest IncomeDate in the group. Every other field is read from the group's
                    // first item, and all items in a group share the same ingredient.
                    projection = incomeQuery.GroupBy(i => i.IngredientId).Select(s => new IngredientDto
                    {
                        Id = s.FirstOrDefault().Ingredient.Id,
                        Title = s.FirstOrDefault().Ingredient.Title,
                        BarCode = s.FirstOrDefault().Ingredient.BarCode,
                        ArticulCode = s.FirstOrDefault().Ingredient.ArticulCode,
                        PackageCode = s.FirstOrDefault().Ingredient.PackageCode,
                        UnitType = s.FirstOrDefault().Ingredient.UnitType.Symbol,
                        UnitTypeId = s.FirstOrDefault().Ingredient.UnitTypeId,
                        CategoryIds = s.FirstOrDefault().Ingredient.IngredientCategoryIngredients.Select(x => x.IngredientCategoryId),
                        IngredientType = s.FirstOrDefault().Ingredient.IngredientType,
                        IsDeleted = s.FirstOrDefault().Ingredient.IsDeleted,
                        Type = 0,
                        UnitPrice = s.OrderByDescending(t => t.Income.IncomeDate).FirstOrDefault().UnitPriceWithTax,
                        UseScalesForInventory = s.FirstOrDefault().Ingredient.UseScalesForInventory
                    });
                    break;
                case 1:
                    // Grouping by recipe Id leaves one row per recipe, so a product that has
                    // several recipes produces several rows.
                    projection = recipeQuery.GroupBy(i => i.Id).Select(s => new IngredientDto
                    {
                        Id = s.FirstOrDefault().Product.Id,
                        Title = s.FirstOrDefault().Product.Title,
                        BarCode = s.FirstOrDefault().Product.BarCode,
                        ArticulCode = s.FirstOrDefault().Product.ArticulCode,
                        PackageCode = string.Empty,
                        UnitType = s.FirstOrDefault().Product.UnitType.Symbol,
                        UnitTypeId = s.FirstOrDefault().Product.UnitTypeId,
                        CategoryIds = s.FirstOrDefault().Product.IngredientCategoryProducts.Select(x => x.IngredientCategoryId),
                        IngredientType = s.FirstOrDefault().Product.IngredientType,
                        IsDeleted = s.FirstOrDefault().Product.IsDeleted,
                        Type = 1,
                        UnitPrice = s.OrderByDescending(t => t.CreatedOn).FirstOrDefault().Price
                    });
                    break;
                default:
                    var ingredientsProjection = incomeQuery.GroupBy(i => i.IngredientId).Select(s => new IngredientDto
                    {
                        Id = s.FirstOrDefault().Ingredient.Id,
                        Title = s.FirstOrDefault().Ingredient.Title,
                        BarCode = s.FirstOrDefault().Ingredient.BarCode,
                        ArticulCode = s.FirstOrDefault().Ingredient.ArticulCode,
                        PackageCode = s.FirstOrDefault().Ingredient.PackageCode,
                        UnitType = s.FirstOrDefault().Ingredient.UnitType.Symbol,
                        UnitTypeId = s.FirstOrDefault().Ingredient.UnitTypeId,
                        CategoryIds = s.FirstOrDefault().Ingredient.IngredientCategoryIngredients.Select(x => x.IngredientCategoryId),
                        IngredientType = s.FirstOrDefault().Ingredient.IngredientType,
                        IsDeleted = s.FirstOrDefault().Ingredient.IsDeleted,
                        Type = 0,
                        UnitPrice = s.OrderByDescending(t => t.Income.IncomeDate).FirstOrDefault().UnitPriceWithTax,
                        UseScalesForInventory = s.FirstOrDefault().Ingredient.UseScalesForInventory
                    });
                    var productsProjection = recipeQuery.GroupBy(i => i.Id).Select(s => new IngredientDto
                    {
                        Id = s.FirstOrDefault().Product.Id,
                        Title = s.FirstOrDefault().Product.Title,
                        BarCode = s.FirstOrDefault().Product.BarCode,
                        ArticulCode = s.FirstOrDefault().Product.ArticulCode,
                        PackageCode = string.Empty,
                        UnitType = s.FirstOrDefault().Product.UnitType.Symbol,
                        UnitTypeId = s.FirstOrDefault().Product.UnitTypeId,
                        CategoryIds = s.FirstOrDefault().Product.IngredientCategoryProducts.Select(x => x.IngredientCategoryId),
                        IngredientType = s.FirstOrDefault().Product.IngredientType,
                        IsDeleted = s.FirstOrDefault().Product.IsDeleted,
                        Type = 1,
                        UnitPrice = s.OrderByDescending(t => t.CreatedOn).FirstOrDefault().Price
                    });
                    // Union merges the ingredient rows and the product rows into one query, so
                    // paging and counting run across both kinds. Type (0 or 1) tells the two kinds
                    // apart in the result, since an ingredient and a product can share the same
                    // Id.
                    projection = ingredientsProjection.Union(productsProjection);
                    break;
            }
            var paginationObject = new PaginationObject<IngredientDto>();
            paginationObject.TotalPageCount = await projection.CountAsync();
            // Page numbers start at 1: with pageSize 20, page 1 skips 0 rows and page 3 skips 40.
            // A currentPage of 0 or less yields a negative skip. TotalPageCount holds the row
            // count of the whole projection, not a number of pages.
            paginationObject.Data = await projection.Skip(pageSize * (currentPage - 1)).Take(pageSize).ToListAsync();
            return paginationObject;
        }
#endif

        [HttpGet("{ingredientId}/related-recipes")]
        public async Task<IEnumerable<IngredientInRecipeDto>> GetIngredientRelatedRecipes(int ingredientId)
        {
            // The entity is either the ingredient or the product that owns the recipe. A recipe is
            // skipped when its owner is marked deleted.
            var entities = await _dbContext
                .RecipeItems
                .Where(f => f.IngredientId == ingredientId)
                .Where(f => !f.Recipe.ProductId.HasValue || !f.Recipe.Product.IsDeleted)
                .Where(f => !f.Recipe.IngredientId.HasValue || !f.Recipe.Ingredient.IsDeleted)
                .Select(f => new IngredientInRecipeDto
                {
                    EntityId = f.Recipe.IngredientId.HasValue
                        ? f.Recipe.IngredientId.Value
                        : f.Recipe.ProductId.Value,
                    EntityName = f.Recipe.IngredientId.HasValue ? f.Recipe.Ingredient.Title : f.Recipe.Product.Title,
                    PortionYield = f.Recipe.PortionYield,
                    QuantityInPackaging = f.QuantityInPackaging,
                    RecipeId = f.RecipeId,
                    TotalYield = f.Recipe.TotalYield,
                    WriteOffMethod = f.Recipe.WriteOffMethod
                }).ToListAsync();

            // Rows with a blank owner name are dropped after loading, in memory rather than in
            // SQL.
            return entities.Where(f => !string.IsNullOrWhiteSpace(f.EntityName));
        }

#if false // other version (IngredientDto.BarCode/ArticulCode, Product.IngredientType/UnitType); GET ingredient/all is served by Get in IngredientController.FullList.cs
        [HttpGet("all")]
        public async Task<IEnumerable<IngredientDto>> GetAllIngredients()
        {
            // Both lists are loaded fully into memory. They are then merged with Union on the DTO
            // instances and filtered again on IsDeleted.
            var ingredientQuery = await _dbContext
                .Ingredients
                .Where(i => !i.IsDeleted)
                .Select(i => new IngredientDto
                {
                    CategoryIds = i.IngredientCategoryIngredients.Select(x => x.IngredientCategoryId),
                    Id = i.Id,
                    BarCode = i.BarCode,
                    ArticulCode = i.ArticulCode,
                    Title = i.Title,
                    Type = 0,
                    IsDeleted = i.IsDeleted,
                    IngredientType = i.IngredientType,
                    UnitType = i.UnitType.Symbol,
                    UnitTypeId = i.UnitTypeId
                })
                .ToListAsync();

            var productQuery = await _dbContext
                .Recipes
                .Where(r => r.IngredientId == null)
                .Where(r => r.Product.IngredientType == IngredientType.Finished)
                .Select(r => new IngredientDto
                {
                    CategoryIds = r.Product.IngredientCategoryProducts.Select(x => x.IngredientCategoryId),
                    Id = r.Product.Id,
                    ArticulCode = r.Product.ArticulCode,
                    BarCode = r.Product.BarCode,
                    Title = r.Product.Title,
                    Type = 1,
                    UnitType = r.Product.UnitType.Symbol,
                    UnitTypeId = r.Product.UnitTypeId,
                    IsDeleted = r.Product.IsDeleted
                })
                .ToListAsync();
            return ingredientQuery.Union(productQuery).Where(f => !f.IsDeleted);
        }
#endif

        [HttpPost]
        public async Task<IActionResult> CreateIngredient([FromBody] IngredientRequestDto ingredientDto)
        {
            var unitType = await _dbContext.UnitTypes.FirstOrDefaultAsync(t => t.Id == ingredientDto.UnitTypeId);
            var ingredient = new Ingredient
            {
                IngredientType = ingredientDto.IngredientType,
                Title = ingredientDto.Title.Trim(),
                UnitTypeId = ingredientDto.UnitTypeId,
                MinRemainderLimit = ingredientDto.Limit,
                NotifyOutOfLimit = ingredientDto.Notify,
                IngredientCategoryIngredients = new List<IngredientCategoryIngredient>(),
                UseScalesForInventory = ingredientDto.UseScalesForInventory,
                MaxPrice = ingredientDto.MaxPrice,
                WeightPerUnitKg = unitType.SystemUnitType == SystemUnitType.Unit
                    ? decimal.One
                    : ingredientDto.WeightPerUnitKg,
                PackageCode = ingredientDto.PackageCode,
                Icps = ingredientDto.Icps,
                BarCode = ingredientDto.Barcode,
            };

            // Titles are compared after trimming, so two titles that differ only in surrounding
            // spaces collide.
            var isExists = await _dbContext
                .Ingredients.AnyAsync(t => !t.IsDeleted && t.Title == ingredient.Title);

            if (isExists)
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint));
            }

            foreach (var category in ingredientDto.Categories)
            {
                ingredient.IngredientCategoryIngredients.Add(new IngredientCategoryIngredient
                {
                    IngredientCategoryId = category.Id,
                });
            }

            if (ingredientDto.Packages != null)
            {
                ingredient.IngredientPackings = new List<IngredientPacking>();
                foreach (var dto in ingredientDto.Packages)
                {
                    var package = Map(dto);
                    // When scales are used for inventory, the packing coefficient is set to its
                    // net weight. For example, a Netto of 0.5 gives a Coefficient of 0.5, whatever
                    // coefficient was sent.
                    if (ingredientDto.UseScalesForInventory)
                    {
                        package.Coefficient = package.Netto;
                    }

                    // Only packings already in the database are checked. Two packings in the same
                    // request that share a bar code are not caught here.
                    var isBarCodeExists = await _dbContext
                        .IngredientPackings
                        .AnyAsync(t => !string.IsNullOrWhiteSpace(t.BarCode) && t.BarCode == dto.BarCode);
                    if (isBarCodeExists)
                    {
                        return BadRequest(Result.CreateFail(Constants.CustombarCodeUnqiueConstraint));
                    }


                    ingredient.IngredientPackings.Add(package);
                }
            }

            // The ingredient is saved before the recipe so that its generated Id can be passed to
            // the recipe. A failure in the recipe step leaves the ingredient saved.
            _dbContext.Add(ingredient);
            await _dbContext.SaveChangesAsync();
            await HandleRecipeWhileCreatingIngredient(ingredientDto.Recipe, ingredient.Id);

            return Ok(Result.Success);
        }

        private async Task HandleRecipeWhileCreatingIngredient(EntityRecipeDto entityRecipe, int ingredientId)
        {
            // When there are no recipe items, no recipe is created.
            if (entityRecipe == null || entityRecipe.RecipeItems == null || !entityRecipe.RecipeItems.Any())
            {
                return;
            }

            await _recipeService.CreateRecipe(entityRecipe.ToRecipe(null, ingredientId));
        }

        [HttpPut]
        public async Task<IActionResult> UpdateIngredient([FromBody] IngredientRequestDto ingredientDto)
        {
            ingredientDto.Title = ingredientDto.Title.Trim();
            var unitType = await _dbContext.UnitTypes.AsNoTracking()
                .FirstOrDefaultAsync(t => t.Id == ingredientDto.UnitTypeId);

            var existed = await _dbContext.Ingredients.FirstOrDefaultAsync(x => x.Id == ingredientDto.Id);
            var isTitleExists = await _dbContext
                .Ingredients.AnyAsync(t => !t.IsDeleted && t.Title == ingredientDto.Title && t.Id != existed.Id);
            if (isTitleExists)
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint));
            }

            existed.Title = ingredientDto.Title;
            existed.UnitTypeId = ingredientDto.UnitTypeId;
            existed.IngredientType = ingredientDto.IngredientType;
            existed.MinRemainderLimit = ingredientDto.Limit;
            existed.UseScalesForInventory = ingredientDto.UseScalesForInventory;
            existed.NotifyOutOfLimit = ingredientDto.Notify;
            existed.MaxPrice = ingredientDto.MaxPrice;
            existed.Icps = ingredientDto.Icps;
            existed.BarCode = ingredientDto.Barcode;
            existed.PackageCode = ingredientDto.PackageCode;
            existed.WeightPerUnitKg = unitType.SystemUnitType == SystemUnitType.Unit
                ? decimal.One
                : ingredientDto.WeightPerUnitKg;
            if (ingredientDto.Packages != null)
            {
                foreach (var dto in ingredientDto.Packages)
                {
                    // A packing is excluded from the bar code check against itself by matching its
                    // Id, so it can keep its own bar code.
                    var isBarCodeExists = await _dbContext
                        .IngredientPackings
                        .AnyAsync(t => !string.IsNullOrWhiteSpace(t.BarCode) && t.BarCode == dto.BarCode && dto.Id != t.Id);
                    if (isBarCodeExists)
                    {
                        return BadRequest(Result.CreateFail(Constants.CustombarCodeUnqiueConstraint));
                    }

                    // A packing whose Id is not found, such as Id 0, is created as a new row. It
                    // is added to the context only when its Id is still 0 after the lookup.
                    var packing = await _dbContext.IngredientPackings.FindAsync(dto.Id);
                    if (packing == null)
                    {
                        packing = new IngredientPacking();
                    }

                    packing.Title = dto.Title;
                    packing.Brutto = dto.Brutto;
                    packing.Tare = dto.Tare;
                    packing.Netto = dto.Netto;
                    packing.Coefficient = dto.Coefficient;
                    packing.IngredientId = existed.Id;
                    packing.BarCode = dto.BarCode;
                    if (ingredientDto.UseScalesForInventory)
                    {
                        packing.Coefficient = dto.Netto;
                    }
                    if (packing.Id == 0)
                    {
                        _dbContext.IngredientPackings.Add(packing);
                    }
                }
            }

            // Every Id in DeletedPackages must name an existing packing. The packing is only
            // marked deleted, and the row is kept.
            foreach (var id in ingredientDto.DeletedPackages)
            {
                var entity = await _dbContext.IngredientPackings.FindAsync(id);
                entity.IsDeleted = true;
            }

            // The category replacement, the recipe update and the saving of all tracked changes
            // run in one transaction, so a failure rolls back the ingredient and packing edits as
            // well.
            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                try
                {
                    var oldCategories = await _dbContext
                        .IngredientCategoryIngredinets
                        .Where(x => x.IngredientId == ingredientDto.Id).ToListAsync();
                    // Categories are replaced outright: the old links are removed and new ones are
                    // added from the request, so sending an empty list clears all categories.
                    _dbContext.RemoveRange(oldCategories);
                    _dbContext.IngredientCategoryIngredinets.AddRange(ingredientDto.Categories.Select(f => new IngredientCategoryIngredient
                    {
                        IngredientId = ingredientDto.Id,
                        IngredientCategoryId = f.Id
                    }));
                    var result = await HandleRecipeWheUpdateIngredient(ingredientDto.Recipe, ingredientDto.Id);
                    if (!result.IsSuccess)
                    {
                        // This returns before SaveChangesAsync, so none of the tracked changes are
                        // written and the transaction is discarded.
                        return BadRequest(result);
                    }

                    await _dbContext.SaveChangesAsync();
                    await transaction.CommitAsync();
                    return Ok(Result.Success);
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, "Что то пошло не так при попытке изменить ингредиент");
                }
            }

            // Reached only after an exception, which was logged in the catch block. The response
            // still has status 200, and the failure is carried in the body.
            return Ok(Result.Fail);
        }

        private async Task<Result> HandleRecipeWheUpdateIngredient(EntityRecipeDto entityRecipe, int ingredientId)
        {
            // An empty RecipeItems list is not skipped here, unlike on create, so it is passed on
            // to UpdateRecipe.
            if (entityRecipe == null || entityRecipe.RecipeItems == null)
            {
                return Result.Success;
            }

            var result = await _recipeService.UpdateRecipe(entityRecipe.ToRecipe(null, ingredientId));
            return result;
        }

        [HttpGet("{id}/relations")]
        public async Task<IngredientRelationDto> GetIngredientRelations(int id)
        {
            var result = await DetermineIngredientRelation(id);
            return result;
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteIngredient(int id)
        {
            var ingredient = await _dbContext.Ingredients.FindAsync(id);
            // The row is only marked deleted. Related records are kept, and the relations endpoint
            // reports them. The Id must exist, or this throws.
            ingredient.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            return NoContent();
        }

        /// <summary>
        /// Each flag comes from a separate existence query. Together they tell whether any income
        /// items, write-offs, write-off histories, warehouses, recipe items, semi-product creations
        /// or movements reference this ingredient.
        /// </summary>
        private async Task<IngredientRelationDto> DetermineIngredientRelation(int ingredientId)
        {
            bool relatedIncomeItems = await _dbContext
                .IncomeItems.Where(x => x.IngredientId == ingredientId).AnyAsync();

            bool relatedInventories = await _dbContext.InventoryWriteoffItems.AnyAsync(x => x.IngredientId == ingredientId);

            bool relatedInventoryHistories = await _dbContext.InventoryWriteoffItemHistories.AnyAsync(x => x.IngredientId == ingredientId);

            bool relatedWarehouses = await _dbContext.IngredientWarehouses.AnyAsync(x => x.IngredientId == ingredientId);

            bool recipeItems = await _dbContext.RecipeItems.AnyAsync(x => x.IngredientId == ingredientId);

            bool semiProducts = await _dbContext.SemiProductCreations.AnyAsync(x => x.IngredientId == ingredientId);

            var movements = await _dbContext.MovementItems.AnyAsync(x => x.IngredientId == ingredientId);
            return new IngredientRelationDto
            {
                HasIncomeItems = relatedIncomeItems,
                HasIngredientCreationItems = semiProducts,
                HasInventoryWriteoffItemHistories = relatedInventoryHistories,
                HasInventoryWriteoffItems = relatedInventories,
                HasMovements = movements,
                HasRecipeItems = recipeItems,
                HasWarehouses = relatedWarehouses
            };
        }

        /// <summary>
        /// ArticulId is always set to 0. The Id is copied from the request, and on create it is
        /// expected to be 0 so that the database assigns a new one.
        /// </summary>
        private IngredientPacking Map(IngredientPackageDto ingredientPackageDto)
        {
            return new IngredientPacking
            {
                Brutto = ingredientPackageDto.Brutto,
                ArticulId = 0,
                Coefficient = ingredientPackageDto.Coefficient,
                Id = ingredientPackageDto.Id,
                Netto = ingredientPackageDto.Netto,
                Tare = ingredientPackageDto.Tare,
                Title = ingredientPackageDto.Title,
                BarCode = ingredientPackageDto.BarCode
            };
        }
    }
}
