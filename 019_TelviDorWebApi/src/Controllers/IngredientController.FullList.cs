/*
 * Builds the full ingredient list as a single EF Core projection into IngredientDto, so stock,
 * prices, recipes and packages come back in one database query. For each warehouse link, the price
 * is the newest IngredientSelfPrices row by Date, or the default value when none exists. A
 * separate flag says whether any price exists, so a missing price can be told apart from a real
 * zero. RecipeWeight sums the recipe items' Yield and is 0 without a recipe. Each recipe item
 * carries a trimmed IngredientDto with its own stock and latest price per warehouse, computed the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class IngredientController : BaseController
    {
        /// <summary>
        /// Lists every ingredient that is not deleted and has a unit type, with stock and latest
        /// cost per warehouse, packages, categories and the recipe of prepared items. The whole
        /// projection runs as one query on the database.
        /// </summary>
        [HttpGet("all")]
        public async Task<IEnumerable<IngredientDto>> Get()
        {
            // Kept as IQueryable so the lookups inside the projection become subqueries in SQL,
            // not separate round trips per ingredient.
            var selfPrices = _dbContext.IngredientSelfPrices.AsQueryable();
            // The Recipe property is filled from this query matched on IngredientId, while
            // RecipeWeight reads the Recipe navigation instead. A recipe is looked up only when
            // the type is not IngredientType.Ingredient, and FirstOrDefault keeps a single one if
            // several match. Plain ingredients get null, cast to EntityRecipeDto so both branches
            // of the conditional have one type. For example, a prepared item whose recipe items
            // yield 120 and 80 gets RecipeWeight 200. Packages leave out rows marked IsDeleted,
            // and categories come from the IngredientCategoryIngredients join rows.
            var recipeQuery = _dbContext.Recipes.AsQueryable();

            // AsNoTracking because the result is only read and mapped to DTOs. Rows with a null
            // UnitTypeId are left out entirely.
            return await _dbContext.Ingredients.AsNoTracking().Where(x => !x.IsDeleted).Where(x=>x.UnitTypeId!=null).Select(x=>new IngredientDto()
            {
                Id = x.Id,
                Title = x.Title,
                UnitType = x.UnitType,
                IngredientType = x.IngredientType,
                Notify = x.NotifyOutOfLimit,
                MaxPrice = x.MaxPrice,
                Limit = x.MinRemainderLimit,
                UnitTypeId = x.UnitTypeId,
                WeightPerUnitKg = x.WeightPerUnitKg,
                StoredAverageSelfPrice = x.AverageSelfPrice,
                AnySelfPrice = selfPrices.Any(y => y.IngredientId == x.Id),
                Barcode = x.BarCode,
                Icps = x.Icps,
                PackageCode = x.PackageCode,
                RecipeWeight = x.Recipe != null ? x.Recipe.RecipeItems.Sum(ri => ri.Yield) : 0,
                Warehouses = x.IngredientWarehouses.Select(iw => new IngredientWarehouseDto(iw.WarehouseId.Value,
                    iw.Count,
                    selfPrices.Where(sp => sp.IngredientId == x.Id && sp.WarehouseId == iw.WarehouseId)
                        .OrderByDescending(t => t.Date).Select(sp=>sp.Price).FirstOrDefault(), selfPrices.Any(sp =>
                        sp.IngredientId == x.Id && sp.WarehouseId == iw.WarehouseId))),
                Categories = x.IngredientCategoryIngredients.Select(f=>f.IngredientCategory),
                Recipe = x.IngredientType != IngredientType.Ingredient ? recipeQuery.Where(t => t.IngredientId == x.Id).Select(recipe => new EntityRecipeDto()
                {
                    PortionYield = recipe.PortionYield,
                    RecipeId = recipe.Id,
                    WriteOffMethod = recipe.WriteOffMethod,
                    RecipeItems = recipe.RecipeItems.Select(ri => new RecipeItemDto()
                    {
                        QuantityInPackaging = ri.QuantityInPackaging,
                        Id = ri.Id,
                        RecipeId = ri.RecipeId,
                        ColdPreparationLoss = ri.ColdPreparationLoss,
                        Gross = ri.Gross,
                        HotPreparationLoss = ri.HotPreparationLoss,
                        IngredientId = ri.IngredientId,
                        Net = ri.Net,
                        Yield = ri.Yield,

                        Ingredient = new IngredientDto()
                        {
                            Id = ri.Ingredient.Id,
                            Title = ri.Ingredient.Title,
                            UnitType = ri.Ingredient.UnitType,
                            UnitTypeId = ri.Ingredient.UnitTypeId,
                            Warehouses = ri.Ingredient.IngredientWarehouses.Select(iw => new IngredientWarehouseDto(iw.WarehouseId.Value,
                                iw.Count,
                                selfPrices.Where(sp => sp.IngredientId == ri.IngredientId && sp.WarehouseId == iw.WarehouseId)
                                    .OrderByDescending(t => t.Date).Select(sp=>sp.Price).FirstOrDefault(), selfPrices.Any(sp =>
                                    sp.IngredientId == ri.IngredientId && sp.WarehouseId == iw.WarehouseId)))
                        }
                    }).ToList()
                }).FirstOrDefault() : (EntityRecipeDto)null,
                UseScalesForInventory = x.UseScalesForInventory,
                Packages = x.IngredientPackings.Where(t=>!t.IsDeleted).Select(p=>new IngredientPackageDto()
                {
                    Brutto = p.Brutto,
                    Coefficient = p.Coefficient,
                    Id = p.Id,
                    Netto = p.Netto,
                    Tare = p.Tare,
                    Title = p.Title,
                    BarCode = p.BarCode
                }),
            }).ToListAsync();
        }
    }
}
