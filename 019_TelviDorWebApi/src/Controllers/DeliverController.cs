/*
 * Exposes create, read, update and delete endpoints for Deliver rows over the EF Core context. The
 * listing is paged, ordered by price and can be filtered by title. Create, update and delete each
 * save at once and turn any exception into a 400 with a fixed message.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class DeliverController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        public DeliverController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        [HttpGet]
        public async Task<PaginationObject<Deliver>> GetDelivers(int currentPage, int pageSize, string searchingString = null)
        {
            // Select(t => t) turns the DbSet into an IQueryable, so the optional filter below can
            // be reassigned onto it; no SQL runs until CountAsync or ToListAsync.
            var delivers = _dbContext.Delivers.Select(t => t);
            // Null or whitespace-only search text applies no filter. Otherwise ILike matches the
            // text anywhere in Title and ignores case, so "box" matches "Big Box".
            if (!string.IsNullOrWhiteSpace(searchingString))
                delivers = delivers.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            // ItemsCount counts every matching row before paging, which lets the client work out
            // the page count. Items then returns page currentPage in price order: page 3 of size
            // 10 skips 20 rows and returns rows 21 to 30. AsNoTracking is used because the rows
            // are only serialized.
            var paginationObject = new PaginationObject<Deliver>()
            {
                ItemsCount = await delivers.CountAsync(),
                Items = await delivers
                .OrderBy(x=>x.Price)
                .Skip((currentPage-1)*pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync()
            };
            return paginationObject;
        }
        [HttpPost]
        public async Task<IActionResult> CreateDeliver([FromBody] Deliver deliver)
        {
            try
            {
                _dbContext.Add(deliver);
                await _dbContext.SaveChangesAsync();
                return Ok(deliver);
            }
            catch (Exception)
            {
                return BadRequest("Could not save the record.");
            }
        }
        [HttpPut]
        public async Task<IActionResult> UpdateDeliver([FromBody] Deliver deliver)
        {
            try
            {
                _dbContext.Update(deliver);
                await _dbContext.SaveChangesAsync();
                return Ok(deliver);
            }
            catch (Exception)
            {
                return BadRequest("Could not save the record.");
            }
        }
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteDeliver(int id)
        {
            try
            {
                // FindAsync yields null when no row has the id. Remove then throws, and the catch
                // returns the same 400 as a failed save.
                var deliver = await _dbContext.Delivers.FindAsync(id);
                _dbContext.Remove(deliver);
                await _dbContext.SaveChangesAsync();
                return Ok();
            }
            catch (Exception)
            {
                return BadRequest("Could not save the record.");
            }
        }
    }
}
