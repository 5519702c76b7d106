/*
 * Serves recipe endpoints that mostly query the EF Core context directly, shaping each result into
 * DTOs inside the query so only the projected columns are read. The list endpoint filters by
 * product title, orders by title and pages the rows, and reports the total match count alongside
 * each page. Lookups by product or ingredient share one private projection that also attaches
 * per-warehouse stock and the newest self-price for each ingredient. Delete works on the context's
 * tracked entity, while the Excel export goes through IRecipeService and maps its results into
 * export DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Entities;

namespace TelviDor.WebApi.Controllers
{
    public class RecipeController : BaseController
    {
        /// <summary>
        /// Used for the read queries and for deleting; the Excel endpoint goes through the service
        /// instead.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly IRecipeService _recipeService;

        public RecipeController(
            TelviDorDbContext dbContext,
            IRecipeService recipeService)
        {
            _dbContext = dbContext;
            _recipeService = recipeService;
        }

        [HttpGet]
        public async Task<PaginationObject<RecipeDto>> GetRecipes(int currentPage, int pageSize, string searchingString = null)
        {
            // The identity Select types the variable as IQueryable<Recipe> rather than DbSet, so
            // the optional Where below can be reassigned to it.
            var recipeQuery = _dbContext.Recipes.Select(r => r);

            // The term is wrapped in percent signs, so ILike matches it anywhere in the product
            // title without regard to case; a blank or whitespace term skips filtering.
            if (!string.IsNullOrWhiteSpace(searchingString))
                recipeQuery = recipeQuery.Where(x => EF.Functions.ILike(x.Product.Title, $"%{searchingString}%"));

            // Product.Id falls back to 0 for a recipe with no product, while ProductId keeps the
            // null.
            var query = recipeQuery.Select(x => new RecipeDto
            {
                CreatedAt = x.Created,
                ProductId = x.ProductId,
                Id = x.Id,
                Product = new ProductDisplayDto
                {
                    Id = x.ProductId ?? 0,
                    Title = x.Product.Title
                },
                RecipeItems = x.RecipeItems.Select(item => new RecipeItemDto()
                {
                    Id = item.Id,
                    Ingredient = new IngredientDto
                    {
                        Id = item.Ingredient.Id,
                        Title = item.Ingredient.Title,
                        UnitType = item.Ingredient.UnitType
                    },
                    IngredientId = item.IngredientId,
                    IsDeleted = true,
                    RecipeId = item.RecipeId,
                    QuantityInPackaging = item.QuantityInPackaging,
                    ColdPreparationLoss = item.ColdPreparationLoss,
                    HotPreparationLoss = item.HotPreparationLoss
                }).ToList()
            });

            // Paging is one-based: currentPage 3 with pageSize 20 skips 40 rows and takes the next
            // 20.
            var entities = await query
                .OrderBy(x => x.Product.Title)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();

            // CountAsync runs as a second query over the filtered but unpaged query, so ItemsCount
            // is the total number of matches rather than the size of this page.
            var paginatedObject = new PaginationObject<RecipeDto>
            {
                ItemsCount = await query.CountAsync(),
                Items = entities
            };

            return paginatedObject;
        }

        [HttpGet("recipe-with-products/{id:int}")]
        public async Task<IActionResult> GetRecipeWithProducts(int id)
        {
            // The Id filter sits after the projection and is applied to the projected Id, which
            // holds the recipe's Id, so it still selects that single recipe; no match returns 404.
            var product = await _dbContext.Recipes.Select(x => new RecipeDto
            {
                CreatedAt = x.Created,
                ProductId = x.ProductId,
                Id = x.Id,
                Product = new ProductDisplayDto
                {
                    Id = x.ProductId ?? 0,
                    Title = x.Product.Title
                },
                RecipeItems = x.RecipeItems.Select(item => new RecipeItemDto()
                {
                    Id = item.Id,
                    Ingredient = new IngredientDto
                    {
                        Id = item.Ingredient.Id,
                        Title = item.Ingredient.Title,
                        UnitType = item.Ingredient.UnitType
                    },
                    IngredientId = item.IngredientId,
                    IsDeleted = true,
                    RecipeId = item.RecipeId,
                    HotPreparationLoss = item.HotPreparationLoss,
                    ColdPreparationLoss = item.ColdPreparationLoss,
                    QuantityInPackaging = item.QuantityInPackaging
                }).ToList()
            })
            .FirstOrDefaultAsync(x => x.Id == id);

            if (product == null)
            {
                return NotFound();
            }

            return Ok(product);
        }

        [HttpGet("by-product/{productId}")]
        public async Task<IActionResult> GetRecipeByProductId(int productId)
        {
            // A missing recipe gets a 400 with a failed Result carrying Constants.EntityNotFound,
            // not the 404 used by the other lookups.
            var recipe = await GetRecipe(_dbContext.Recipes.Where(t=>t.ProductId==productId));
            if (recipe == null)
            {
                return BadRequest(Result<EntityRecipeDto>.CreateFail(Constants.EntityNotFound, null));
            }
            return Ok(Result<EntityRecipeDto>.CreateSuccess(recipe));
        }

        [HttpGet("by-ingredient/{ingredientId}")]
        public async Task<IActionResult> GetRecipeByIngredientId(int ingredientId)
        {
            // Same shape as the product lookup, but matched on the recipe's own IngredientId.
            var recipe = await GetRecipe(_dbContext.Recipes.Where(t=>t.IngredientId==ingredientId));
            if (recipe == null)
            {
                return BadRequest(Result<EntityRecipeDto>.CreateFail(Constants.EntityNotFound, null));
            }
            return Ok(Result<EntityRecipeDto>.CreateSuccess(recipe));
        }
        /// <summary>
        /// Projects the first recipe of an already filtered query, with its items and each
        /// ingredient's warehouses; returns null when the query is empty.
        /// </summary>
        private async Task<EntityRecipeDto> GetRecipe(IQueryable<Recipe> recipeQeury)
        {
            // Kept as IQueryable so the price subqueries in the projection become part of the same
            // SQL query instead of loading the price table.
            var selfPrices = _dbContext.IngredientSelfPrices.AsQueryable();
            // For each ingredient warehouse, the price is the one with the latest Date for that
            // ingredient and warehouse, or the type's default when none exists; the extra Any flag
            // lets a caller tell "no price recorded" from a recorded default.
            var result = await recipeQeury.Select(x => new EntityRecipeDto
            {
                RecipeId=x.Id,
                PortionYield=x.PortionYield,
                WriteOffMethod=x.WriteOffMethod,
                RecipeItems = x.RecipeItems.Select(item => new RecipeItemDto
                {
                    Id = item.Id,
                    Ingredient = new IngredientDto
                    {
                        Id = item.Ingredient.Id,
                        Title = item.Ingredient.Title,
                        UnitType = item.Ingredient.UnitType,
                        Warehouses=item.Ingredient.IngredientWarehouses.Select(iw=>new  IngredientWarehouseDto(
                            iw.WarehouseId.Value,
                            iw.Count,
                            selfPrices.Where(sp => sp.IngredientId == item.IngredientId && sp.WarehouseId == iw.WarehouseId).OrderByDescending(t => t.Date).Select(sp => sp.Price).FirstOrDefault(),
                            selfPrices.Where(sp => sp.IngredientId == item.IngredientId && sp.WarehouseId == iw.WarehouseId).Any())),
                        WeightPerUnitKg = item.Ingredient.WeightPerUnitKg
                    },
                    IngredientId = item.IngredientId,
                    RecipeId = item.RecipeId,
                    QuantityInPackaging=item.QuantityInPackaging,
                    ColdPreparationLoss=item.ColdPreparationLoss,
                    HotPreparationLoss=item.HotPreparationLoss,
                    Net = item.Net,
                    Gross = item.Gross,
                    Yield = item.Yield

                }).ToList()
            })
            .FirstOrDefaultAsync();
            return result;
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteRecipe(int id)
        {
            // FindAsync looks up the primary key and can return an entity the context already
            // tracks without querying.
            var recipe = await _dbContext.Recipes.FindAsync(id);
            if (recipe == null)
            {
                return NotFound();
            }
            // Remove only marks the entity; the delete reaches the database at SaveChangesAsync.
            _dbContext.Remove(recipe);
            await _dbContext.SaveChangesAsync();
            return Ok();
        }


        /// <summary>
        /// pId binds from repeated query keys such as pId=1&amp;pId=2, and replaceSP is passed to
        /// the service unchanged.
        /// </summary>
        [HttpGet("excel")]
        public async Task<IEnumerable<RecipeExcelDto>> GenerateDataForExcel([FromQuery]IEnumerable<int> pId, bool replaceSP)
        {
            // Only recipes that have a ProductId and whose ProductId is in pId are requested.
            var recipes = await _recipeService.GetRecipes(r => r.ProductId.HasValue && pId.Contains(r.ProductId.Value), replaceSP);

            // Items is a deferred Select over each recipe's items, run when the response is
            // serialized.
            return recipes.Select(r => new RecipeExcelDto()
            {
                EntityId = r.EntityId,
                EntityName = r.EntityName,
                Id = r.Id,
                IsProduct = r.IsProduct,
                PortionYield = r.PortionYield,
                Items = r.Items.Select(ri => new RecipeExcelItemDto()
                {
                    Id = ri.Id,
                    Gross = ri.Gross,
                    GrossUnitType = ri.GrossUnitType,
                    HasOwnRecipe = ri.HasOwnRecipe,
                    IngredientId = ri.IngredientId,
                    Net = ri.Net,
                    Title = ri.Title,
                    UnitType = ri.UnitType,
                    Yield = ri.Yield
                })
            });
        }
    }
}
