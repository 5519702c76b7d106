/*
 * An ASP.NET Core controller that lists, pages, creates, updates and soft-deletes ingredient
 * categories through the injected database context. Reads and title-uniqueness checks skip rows
 * whose IsDeleted flag is set, so deleted categories stay in the table but drop out of results.
 * Create and update trim the title before checking it, and delete refuses categories whose
 * ingredients are used by semi-product creation items.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class IngredientCategoryController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;

        public IngredientCategoryController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet("list")]
        public async Task<List<IngredientCategory>> GetList()
        {
            var list = await _dbContext.IngredientCategories.Where(x => !x.IsDeleted).ToListAsync();
            return list;
        }

        [HttpGet]
        public async Task<PaginationObject<IngredientCategory>> GetPaginationObject(int currentPage, int pageSize, string searchingString = null)
        {
            // Kept as an expression tree so EF Core can translate the filter to SQL instead of
            // running it in memory.
            Expression<Func<IngredientCategory, bool>> searchingFunc = t => !t.IsDeleted;

            var items = _dbContext.IngredientCategories.Where(searchingFunc);
            if (!string.IsNullOrWhiteSpace(searchingString))
                items = items.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));

            PaginationObject<IngredientCategory> paginatedResult = new PaginationObject<IngredientCategory>();

            // The count runs on the filtered query before paging, so ItemsCount is the total
            // number of matches, not the size of this page.
            paginatedResult.ItemsCount = await items.CountAsync();
            // currentPage is 1-based: page 3 with pageSize 10 skips 20 rows and takes the next 10.
            paginatedResult.Items = await items.Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync();
            return paginatedResult;
        }

        [HttpPost]
        public async Task<IActionResult> CreateIngredientCategory([FromBody] IngredientCategory ingredientCategory)
        {
            // Trimming first makes " Spices " collide with an existing "Spices" in the check
            // below.
            ingredientCategory.Title = ingredientCategory.Title.Trim();
            // Only non-deleted rows count, so a soft-deleted category's title can be reused.
            var exists = await _dbContext.IngredientCategories.AnyAsync(t => t.Title == ingredientCategory.Title && !t.IsDeleted);
            if (exists)
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint));
            }
            _dbContext.Add(ingredientCategory);
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> UpdateIngredientCategory([FromBody] IngredientCategory ingredientCategory)
        {
            ingredientCategory.Title = ingredientCategory.Title.Trim();
            // The category's own Id is excluded, so saving it with its current title passes.
            var exists = await _dbContext.IngredientCategories.AnyAsync(t => t.Title == ingredientCategory.Title && !t.IsDeleted && t.Id != ingredientCategory.Id);
            if (exists)
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint));
            }
            // Update marks every property as modified, so all columns take the values sent in the
            // body.
            _dbContext.Update(ingredientCategory);
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteIngredientCategory(int id)
        {
            // This runs before the lookup, so a category with an ingredient still used by a
            // semi-product creation item gets 400, deleted or not.
            var isIncreationItem = await _dbContext.SemiProductCreationItems.AnyAsync(x => x.Ingredient.IngredientCategoryIngredients.Any(c => c.IngredientCategoryId == id));
            if (isIncreationItem)
            {
                return BadRequest();
            }
            // IsDeleted is not filtered here, so deleting an already-deleted category returns 204
            // again.
            var ingredient = await _dbContext.IngredientCategories.FirstOrDefaultAsync(x => x.Id == id);
            if (ingredient == null)
            {
                return NotFound();
            }
            ingredient.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            return NoContent();
        }
    }
}
