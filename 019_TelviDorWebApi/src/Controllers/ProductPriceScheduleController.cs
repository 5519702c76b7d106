/*
 * Provides list, create, update and delete endpoints for ProductPriceSchedules, working directly
 * on the database context. The list is paged, sorted by product title and optionally filtered by a
 * case-insensitive match on that title. Create and update first confirm that the referenced
 * product exists and answer 404 if it does not. They then save the schedule and put the product,
 * loaded without tracking, into the response. Delete removes by id without loading the row.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class ProductPriceScheduleController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<ProductPriceSchedule> _logger;

        public ProductPriceScheduleController(TelviDorDbContext dbContext, ILogger<ProductPriceSchedule> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        [HttpGet]
        public async Task<PaginationObject<ProductPriceSchedule>> GetProductPriceSchedule(int currentPage, int pageSize,
            string searchingString = null)
        {
            var query =  _dbContext
                .ProductPriceSchedules
                .Select(p => p);

            // Null, empty or whitespace search text means no filter. Otherwise EF.Functions.ILike
            // does a case-insensitive pattern match with the text wrapped in %, so it matches
            // anywhere in the title. Any % or _ in the text also acts as a wildcard.
            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                query = query
                    .Where(x =>
                        EF.Functions.ILike(x.Product.Title, $"%{searchingString}%"));
            }
            
            query = query
                .Include(x => x.Product);


            // Pages are 1-based. For currentPage 3 and pageSize 20, Skip is (3 - 1) * 20 = 40 and
            // Take is 20, giving rows 41–60 in title order. Ordering before paging keeps page
            // contents stable between requests.
            var productPriceSchedules = await query
                .OrderBy(x => x.Product.Title)
                .AsNoTracking()
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();

            var items = new PaginationObject<ProductPriceSchedule>();
            // The count runs on the filtered query without Skip and Take, in a separate database
            // round trip. So ItemsCount is the total number of matching schedules, not the size of
            // this page.
            items.ItemsCount = await query.CountAsync();
            items.Items = productPriceSchedules;

            return items;
        }

        [HttpPost]
        public async Task<IActionResult> CreateProductPriceSchedule([FromBody] ProductPriceSchedule productPriceSchedule)
        {
            // The product is only checked for existence and echoed back. It is loaded without
            // tracking and set on the schedule after SaveChangesAsync, so it takes no part in that
            // save.
            var product =  await _dbContext
                .Products
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == productPriceSchedule.ProductId);

            if (product == null)
            {
                return NotFound();
            }

            _dbContext.ProductPriceSchedules.Add(productPriceSchedule);
            await _dbContext.SaveChangesAsync();

            productPriceSchedule.Product = product;
            _logger.LogInformation($"Создание временного изменения цены на продукт {productPriceSchedule}");
            return Ok(productPriceSchedule);
        }

        [HttpPut]
        public async Task<IActionResult> UpdateProudctPriceSchedule([FromBody] ProductPriceSchedule productPriceSchedule)
        {
            var product =  await _dbContext
                .Products
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == productPriceSchedule.ProductId);

            if (product == null)
            {
                return NotFound();
            }

            // Update marks every property of the posted schedule as modified. Each column is
            // written from the body for the row with its Id, so fields left out of the body are
            // saved with their default values.
            _dbContext.ProductPriceSchedules.Update(productPriceSchedule);
            await _dbContext.SaveChangesAsync();

            productPriceSchedule.Product = product;
            _logger.LogInformation($"Изменение временного изменения цены на продукт {productPriceSchedule}");
            return Ok(productPriceSchedule);
        }
        
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteProudctPriceSchedule(int id)
        {
            // A new instance carrying only the Id is attached in the Deleted state, which issues a
            // DELETE without first reading the row. If no row has that id, SaveChangesAsync finds
            // zero rows affected and EF Core throws DbUpdateConcurrencyException.
            _dbContext.ProductPriceSchedules.Remove(new ProductPriceSchedule()
            {
                Id = id
            });
            await _dbContext.SaveChangesAsync();
            return NoContent();
        }
    }
}
