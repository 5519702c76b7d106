/*
 * Serves delivery prices from the EF Core context: a full list, a page ordered by price with a
 * total count, and create, update and delete. Each write saves at once without catching errors.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class DeliveryPriceController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        public DeliveryPriceController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        [HttpGet("all")]
        public async Task<List<DeliveryPrice>> GetAll()
        {
            // Loads every row, unpaged and with change tracking.
            var settings = await _dbContext.DeliveryPrices.ToListAsync();
            return settings;
        }
        /// <summary>
        /// One page of the delivery prices, cheapest first (a price has no text to search).
        /// </summary>
        [HttpGet]
        public async Task<PaginationObject<DeliveryPrice>> Get(int currentPage, int pageSize)
        {
            // ItemsCount is the count of the whole table. Items is page currentPage of size
            // pageSize in price order: page 2 with size 5 skips 5 rows and takes rows 6 to 10.
            return new PaginationObject<DeliveryPrice>
            {
                ItemsCount = await _dbContext.DeliveryPrices.CountAsync(),
                Items = await _dbContext.DeliveryPrices.OrderBy(t => t.Price).Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync()
            };
        }
        [HttpPost]
        public async Task<IActionResult> Create(DeliveryPrice deliveryPrice)
        {
            _dbContext.DeliveryPrices.Add(deliveryPrice);
            await _dbContext.SaveChangesAsync();
            return Ok();
        }
        [HttpPut]
        public async Task<IActionResult> Update(DeliveryPrice deliveryPrice)
        {
            _dbContext.DeliveryPrices.Update(deliveryPrice);
            await _dbContext.SaveChangesAsync();
            return Ok();
        }
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            // No row is loaded first. A stub holding only the id is attached and marked deleted,
            // so SaveChangesAsync issues a delete by key. If no row matches, EF Core reports a
            // concurrency exception, which is not caught here.
            _dbContext.DeliveryPrices.Remove(new DeliveryPrice() { Id = id });
            await _dbContext.SaveChangesAsync();
            return NoContent();
        }
    }
}
