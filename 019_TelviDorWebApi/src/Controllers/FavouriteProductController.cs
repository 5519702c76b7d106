/*
 * Manages the favourite-products list: it reads non-deleted favourites as DTOs and creates,
 * reprioritizes or soft-deletes them. Each successful write is saved first and then broadcast as
 * "ReloadMenu" to all clients of CommonHub, so connected menus refetch data that is already
 * persisted.
 */
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using FavoriteProduct = TelviDor.Domain.Entities.FavoriteProduct;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.WebApi.Controllers
{
    public class FavouriteProductController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IHubContext<CommonHub> _commonHubContext;
        public FavouriteProductController(TelviDorDbContext dbContext, IHubContext<CommonHub> commonHubContext)
        {
            _dbContext = dbContext;
            _commonHubContext = commonHubContext;
        }
        [HttpGet("all")]
        public async Task<List<FavouireProductDto>> GetAllFavouriteProducts()
        {
            // Both the favourite and its product must be undeleted. The projection runs in SQL and
            // pulls Title and Priority through the Product navigation without loading whole
            // entities.
            var items = await _dbContext.FavoriteProducts.Where(t=>!t.IsDeleted && !t.Product.IsDeleted)
                .Select(t => new FavouireProductDto()
                {
                    Id = t.Id,
                    Priority = t.Priority,
                    ProductId = t.ProductId,
                    ProductName = t.Product.Title,
                    ProductPriority = t.Product.Priority
                }).ToListAsync();

            return items;
        }
        [HttpPost]
        public async Task<IActionResult> Create(FavouireProductDto favouireProductDto)
        {
            var fp = new FavoriteProduct() { Priority = favouireProductDto.Priority, ProductId = favouireProductDto.ProductId };
            // Only non-deleted favourites count as duplicates, so a product whose favourite was
            // soft-deleted can be added again as a new row.
            var hasProduct = await _dbContext.FavoriteProducts.AnyAsync(t => t.ProductId == fp.ProductId && !t.IsDeleted);

            if (hasProduct)
            {
                return BadRequest(Result.CreateFail("Такой продукт уже имеется"));
            }

            _dbContext.FavoriteProducts.Add(fp);
            await _dbContext.SaveChangesAsync();

            // This is sent after SaveChangesAsync, so clients that reload on this message see the
            // new row.
            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");

            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> Update(FavouireProductDto favouireProductDto)
        {
            var favouriteProduct = await _dbContext.FavoriteProducts.
                FirstOrDefaultAsync(t => t.Id == favouireProductDto.Id);

            // Only Priority is taken from the DTO. Because the entity is tracked, SaveChangesAsync
            // writes just that changed column.
            favouriteProduct.Priority = favouireProductDto.Priority;

            await _dbContext.SaveChangesAsync();

            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");

            return Ok(Result.Success);
        }
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var favouriteProduct = await _dbContext.FavoriteProducts.FirstOrDefaultAsync(t => t.Id == id);

            // This is a soft delete: the row stays with IsDeleted set, and both
            // GetAllFavouriteProducts and the duplicate check in Create filter it out.
            favouriteProduct.IsDeleted = true;

            await _dbContext.SaveChangesAsync();

            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");

            return Ok(Result.Success);
        }

    }
}
