/*
 * Serves one page of ingredients that are not deleted, filtered by title search, category and
 * type, as DTOs. Each DTO also carries stock per warehouse with the latest self-price, recipe
 * flags, packages, categories and the date of the last non-canceled income. The reference queries
 * and the filtered ingredient query stay unexecuted and are composed into one projection. Only the
 * count and the page fetch run against the database.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Http;
using TelviDor.Domain;

namespace TelviDor.WebApi.Controllers
{
    public partial class IngredientController : BaseController
    {
        /// <summary>
        /// currentPage is 1-based: page 1 skips no rows.
        /// </summary>
        [HttpGet]
        public async Task<PaginationObject<IngredientDto>> GetPagedInstances(int currentPage, int pageSize, string searchingString, int categoryId, int type)
        {
            // Ordering newest first lets a later First() pick the most recent income date for an
            // ingredient.
            var incomeQuery = _dbContext.IncomeItems.Where(t => t.Income.IncomeStatus != IncomeStatus.Canceled)
                .OrderByDescending(t => t.Income.Created);

            var selfPrices = _dbContext.IngredientSelfPrices.AsQueryable();

            var ingredientsQuery = _dbContext.Ingredients.Where(c => !c.IsDeleted);
            var recipeQuery = _dbContext.Recipes.AsQueryable();

            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                ingredientsQuery = ingredientsQuery.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }
            // categoryId 0 applies no category filter, -1 keeps only ingredients with no category,
            // and any other value keeps ingredients linked to that category.
            if (categoryId != 0 && categoryId != -1)
            {
                ingredientsQuery = ingredientsQuery.Where(f => f.IngredientCategoryIngredients.Any(cat=>cat.IngredientCategoryId==categoryId));
            }

            if (categoryId == -1)
            {
                ingredientsQuery = ingredientsQuery.Where(f => f.IngredientCategoryIngredients.Count == 0);
            }

            // type -1 keeps every type; any other value is cast to IngredientType and must match
            // exactly.
            if (type != -1)
            {
                var relatedType = (IngredientType)type;

                ingredientsQuery = ingredientsQuery.Where(f => f.IngredientType == relatedType);
            }

            var baseIngredientsQuery = ingredientsQuery.Select(x => new IngredientDto
            {
                Title = x.Title,
                Id = x.Id,
                UnitType = x.UnitType,
                Limit = x.MinRemainderLimit,
                StoredAverageSelfPrice = x.AverageSelfPrice,
                PackageCode = x.PackageCode,

                Barcode = x.BarCode,
                AnySelfPrice = selfPrices.Any(sp => sp.IngredientId == x.Id),
                Icps = x.Icps,
                WriteOffMethod = recipeQuery.Any(f => f.IngredientId == x.Id && f.RecipeItems.Any(z => !z.Ingredient.IsDeleted)) ? x.Recipe.WriteOffMethod : default(WriteOffMethod),
                LastIncomedAt = incomeQuery.Any(f => f.IngredientId == x.Id) ?  incomeQuery.Where(f => f.IngredientId == x.Id).Select(t => t.Income.Created).First() : null,
            
                Warehouses = x.IngredientWarehouses.Select(iw => new IngredientWarehouseDto(iw.WarehouseId.Value,
                    iw.Count,
                    selfPrices
                    .Where(sp => sp.IngredientId == x.Id && sp.WarehouseId == iw.WarehouseId)
                    .OrderByDescending(t => t.Date)
                    .Select(sp => sp.Price)
                    .FirstOrDefault(), selfPrices.Any(sp => sp.IngredientId == x.Id && sp.WarehouseId == iw.WarehouseId))),
                Notify = x.NotifyOutOfLimit,
                IngredientType = x.IngredientType,
                UnitTypeId = x.UnitTypeId,
                UseScalesForInventory = x.UseScalesForInventory,
                MaxPrice = x.MaxPrice,
                WeightPerUnitKg = x.WeightPerUnitKg,
                HasRecipeAndAnyItems = recipeQuery.Any(f => f.IngredientId == x.Id && f.RecipeItems.Any(z=>!z.Ingredient.IsDeleted)),
                Packages = x.IngredientPackings.Where(p=>!p.IsDeleted).Select(p => new IngredientPackageDto
                {
                    Title = p.Title,
                    Brutto = p.Brutto,
                    Coefficient = p.Coefficient,
                    Id = p.Id,
                    Netto = p.Netto,
                    Tare = p.Tare,
                    UnitType = x.UnitTypeId.HasValue ? x.UnitType.Title : null,
                    BarCode = p.BarCode
                }),
                Categories = x.IngredientCategoryIngredients.Select(f => f.IngredientCategory),
                HaveMoreThanOneRecipe = recipeQuery.Count(f => f.IngredientId == x.Id) > 1,
            });

            var fullResult = new PaginationObject<IngredientDto>();

            // Counted on the filtered query before paging, so ItemsCount is the total of all
            // matches, not the page size.
            fullResult.ItemsCount = await ingredientsQuery.CountAsync();

            // Sorting by Title keeps pages in a fixed order. For example, currentPage 3 with
            // pageSize 20 skips 40 rows and takes the next 20.
            fullResult.Items = await baseIngredientsQuery.OrderBy(f => f.Title)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();

            return fullResult;
        }
    }
}
