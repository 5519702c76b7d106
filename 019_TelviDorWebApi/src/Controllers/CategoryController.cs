/*
 * Serves HTTP endpoints that list, create, update and soft-delete product categories and attach a
 * printer place to all products of a category. Reads query the EF Core context directly and skip
 * rows flagged IsDeleted, while the desktop, product-group and kiosk menus come from the product
 * service. Create and update trim the title, reject a duplicate among non-deleted categories,
 * store any uploaded image through the image service, save, and then broadcast "ReloadMenu" to
 * every SignalR client. Printer assignment runs inside a semaphore owned by the controller
 * instance.
 */
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using Microsoft.AspNetCore.SignalR;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using System.Collections.Generic;
using Telvidor.Application.Common.Services;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;

namespace TelviDor.WebApi.Controllers
{
    public class CategoryController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IHubContext<CommonHub> _commonHubContext;
        private readonly IImageService _imageService;
        private readonly IProductService _productService;
        private readonly ILogger<CategoryController> _logger;
        /// <summary>
        /// Initial count 1 lets only one SetPrinter body run at a time for this controller
        /// instance.
        /// </summary>
        private SemaphoreSlim _semaphor = new SemaphoreSlim(1);

        public CategoryController(TelviDorDbContext dbContext,
            IHubContext<CommonHub> commonHubContext,
            IImageService imageService,
            IProductService productService,
            ILogger<CategoryController> logger)
        {
            _dbContext = dbContext;
            _commonHubContext = commonHubContext;
            _imageService = imageService;
            _productService = productService;
            _logger = logger;
        }

        [HttpGet]
        public async Task<PaginationObject<ProductCategory>> GetCategories(int currentPage, int pageSize, string searchingString = null)
        {
            var query = _dbContext.ProductCategories.Where(c => c.IsDeleted == false);
            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike is PostgreSQL's case-insensitive LIKE, and the surrounding % signs match
                // the text anywhere in the title.
                query = query.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }

            query = query.Include(f => f.ParentCategory);
            // Pages are 1-based: currentPage 3 with pageSize 10 skips 20 rows and takes the next
            // 10, ordered by Priority.
            var list = await query.OrderBy(x => x.Priority).Skip((currentPage - 1) * pageSize).Take(pageSize)
                .AsNoTracking().ToListAsync();
            // Clearing the grandparent leaves each returned item with at most one level of parent.
            foreach (var item in list)
            {
                if (item.ParentCategory != null)
                    item.ParentCategory.ParentCategory = null;
            }

            // ItemsCount runs a separate count on the filtered query before paging, so it is the
            // total number of matches, not the page length.
            return new PaginationObject<ProductCategory>
            {

                ItemsCount = await query.CountAsync(),
                Items = list
            };
        }

        /// <summary> selecting all categories and included product </summary>
        [HttpGet("all")]
        public async Task<List<ProductCategory>> GetAllCategories(bool includeProducts)
        {
            var query = _dbContext.ProductCategories.Where(x => x.IsDeleted == false);
            if (includeProducts)
            {
                // The filtered include loads only non-deleted products into each category.
                query = query.Include(x => x.Products.Where(z => !z.IsDeleted));
            }

            var result = await query.ToListAsync();
            return result;
        }


        [HttpGet("ingredient")]
        public async Task<List<ProductCategory>> GetCategoriesByIngredientFilter(bool isIngredient, bool includeProducts)
        {
            var query = _dbContext.ProductCategories.Where(x => x.IsDeleted == false);
            if (includeProducts)
            {
                query = query.Include(x => x.Products.Where(z => !z.IsDeleted));
            }

            var result = await query.ToListAsync();
            return result;
        }

        [HttpGet("desktop")]
        public Task<DesktopMenu> GetDefaultMenu()
        {
            return _productService.GetDesktopProducts();
        }

        [HttpGet("by-product-group/{productGroupId}")]
        public Task<DesktopMenu> GetMenuByProductGroupId(int productGroupId)
        {
            return _productService.GetDesktopProductByProductGroupId(productGroupId);
        }

        [HttpGet("kiosk-menu")]
        public Task<KioskMenu> GetKioskMenu()
        {
            return _productService.GetKioskMenu();
        }

        [HttpPost]
        public async Task<IActionResult> CreateCategory([FromBody] ProductMultiCategory multiCategory)
        {
            // Trimming before the duplicate check makes " Soups" and "Soups" count as the same
            // title.
            multiCategory.ProductCategory.Title = multiCategory.ProductCategory.Title.Trim();
            var existCategory =
                await _dbContext.ProductCategories.AnyAsync(t => !t.IsDeleted && t.Title == multiCategory.ProductCategory.Title);
            if (existCategory)
            {
                return BadRequest(Result<ProductCategory>.CreateFail(Constants.TitleUniqueConstraint));
            }

            // The property pattern is true only when the byte array is non-null and has at least
            // one byte.
            if (multiCategory.ImageBytes is { Length: > 0 })
            {
                // SaveImage returns the stored path and a hash, and both are kept on the category.
                var (imageFilePath, imageHash) = _imageService.SaveImage(multiCategory.ImageBytes, multiCategory.ImageExtension);
                multiCategory.ProductCategory.Image = imageFilePath;
                multiCategory.ProductCategory.ImageHash = imageHash;
            }

            _dbContext.ProductCategories.Add(multiCategory.ProductCategory);


            await _dbContext.SaveChangesAsync();
            // The broadcast is sent only after the save succeeds, so clients reload data that is
            // already committed.
            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");
            return Ok(Result<ProductCategory>.CreateSuccess(multiCategory.ProductCategory));
        }

        [HttpPut]
        public async Task<IActionResult> UpdateCategory([FromBody] ProductMultiCategory multiCategory)
        {
            multiCategory.ProductCategory.Title = multiCategory.ProductCategory.Title.Trim();
            // Excluding the category's own Id lets an update keep its current title without
            // failing.
            var existCategory = await _dbContext.ProductCategories.AnyAsync(t =>
                !t.IsDeleted && t.Title == multiCategory.ProductCategory.Title &&
                t.Id != multiCategory.ProductCategory.Id);
            if (existCategory)
            {
                return BadRequest(Result<ProductCategory>.CreateFail(Constants.TitleUniqueConstraint));
            }

            // When ImageChanged is set, the old file is deleted and Image is cleared, so a change
            // without new bytes leaves the category with no image.
            if (multiCategory.ImageChanged)
            {
                // Loading untracked keeps this copy out of the context, so the Update below can
                // attach the incoming entity with the same key without an identity conflict.
                var categoryExist = await _dbContext.ProductCategories.AsNoTracking()
                    .FirstOrDefaultAsync(x => x.Id == multiCategory.ProductCategory.Id);
                _imageService.DeleteImages(new[] { categoryExist.Image });
                multiCategory.ProductCategory.Image = null;
                if (multiCategory.ImageBytes is { Length: > 0 })
                {
                    var (imageFilePath, imageHash) = _imageService.SaveImage(multiCategory.ImageBytes, multiCategory.ImageExtension);
                    multiCategory.ProductCategory.Image = imageFilePath;
                    multiCategory.ProductCategory.ImageHash = imageHash;
                }
            }

            // Update marks every scalar property of the posted entity as modified, so all columns
            // are written from the request body.
            _dbContext.Update(multiCategory.ProductCategory);

            await _dbContext.SaveChangesAsync();
            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");
            return Ok(Result<ProductCategory>.CreateSuccess(multiCategory.ProductCategory));
        }

        [HttpPut("food-point")]
        public async Task<IActionResult> UpdateFoodPointCategoy(ProductCategory category)
        {
            // Only these three properties are flagged as modified, so SaveChanges writes just
            // Priority, InSale and ProductsPerRow for the posted Id and leaves the other columns
            // untouched.
            _dbContext.Entry(category).Property(x => x.Priority).IsModified = true;
            _dbContext.Entry(category).Property(x => x.InSale).IsModified = true;
            _dbContext.Entry(category).Property(x => x.ProductsPerRow).IsModified = true;
            await _dbContext.SaveChangesAsync();
            return Ok();
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteCategory(int id)
        {
            try
            {
                // If no category has this id, FindAsync gives null and setting IsDeleted below
                // throws, which the catch turns into a 400.
                var category = await _dbContext.ProductCategories.FindAsync(id);
                var products = await _dbContext.Products.AsNoTracking().Where(x => x.ProductCategoryId == id)
                    .ToListAsync();

                // The products were loaded untracked, so each one is attached here with only
                // IsDeleted flagged, and its update writes that single column.
                foreach (var product in products)
                {
                    product.IsDeleted = true;
                    _dbContext.Entry(product).Property(x => x.IsDeleted).IsModified = true;
                }
                category.IsDeleted = true;
                _dbContext.Entry(category).Property(x => x.IsDeleted).IsModified = true;

                // One SaveChanges persists the soft delete of the products and of the category
                // together.
                await _dbContext.SaveChangesAsync();
                await _commonHubContext.Clients.All.SendAsync("ReloadMenu");
                return Ok();
            }
            catch (Exception exception)
            {
                return BadRequest(exception);
            }
        }

        [HttpGet("server")]
        public async Task<List<ProductCategory>> GetServerCategories()
        {
            var query = _dbContext.ProductCategories.Where(c => c.IsDeleted == false);
            query = query.Where(c => c.InSale);
            var baseUrl = $"{Request.Scheme}://{Request.Host}";

            query = query.Include(x => x.Products.Where(z => z.IsDeleted == false && z.InSale))
                .ThenInclude(x => x.ProductPhotos);
            var categories = await query.ToListAsync();
            foreach (var category in categories)
            {
                category.Image = string.Concat(baseUrl, category.Image);

                foreach (var product in category.Products)
                {
                    foreach (var productPhoto in product.ProductPhotos)
                    {
                        productPhoto.PhotoPath= string.Concat(baseUrl, productPhoto.PhotoPath);
                    }
                }
            }

            // The context tracks the loaded categories, so this second query returns the same
            // instances carrying the prefixed paths rather than fresh database values.
            return await query.ToListAsync();
        }

        [HttpPut("set-category-printer")]
        public async Task<IActionResult> SetPrinter([FromBody] CategoryPrinter categoryPrinter)
        {
            // The ids are read before the semaphore is taken and include products of the category
            // whether or not they are soft-deleted.
            var productIds = await _dbContext.Products.AsNoTracking()
                .Where(x => x.ProductCategoryId == categoryPrinter.CategoryId)
                .Select(x => x.Id).ToListAsync();
            await _semaphor.WaitAsync();
            try
            {
                // A missing Attach value counts as attach, so only an explicit false removes
                // links.
                var attach = !categoryPrinter.Attach.HasValue || (categoryPrinter.Attach.HasValue && categoryPrinter.Attach.Value);
                // These are the existing link rows between the selected printer place and the
                // category's products.
                var printerIds = await _dbContext.ProductPrinterPlaces
                    .Where(f => productIds.Contains(f.ProductId) && categoryPrinter.PrinterId == f.PrinterPlaceId)
                    .ToListAsync();
                // Each product gets a link only if it lacks one and attach is set, and loses it
                // only if it has one and attach is false, so repeating the same request changes
                // nothing.
                foreach (var productId in productIds)
                {
                    var existingPrinter = printerIds.FirstOrDefault(t => t.ProductId == productId);
                    if (existingPrinter == null && attach)
                    {
                        _dbContext.ProductPrinterPlaces.Add(new ProductPrinterPlace { PrinterPlaceId = categoryPrinter.PrinterId, ProductId = productId });
                    }

                    if (existingPrinter != null && !attach)
                    {
                        _dbContext.ProductPrinterPlaces.Remove(existingPrinter);
                    }
                }

                await _dbContext.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                // Any failure while reading or saving the links is logged and answered with a
                // plain 500.
                _logger.LogError(ex, "Something went wrong");
                return StatusCode(StatusCodes.Status500InternalServerError);
            }
            finally
            {
                // Releasing in finally frees the semaphore even after an exception, so later calls
                // are not blocked.
                _semaphor.Release();
            }

            return Ok();
        }
    }
}
