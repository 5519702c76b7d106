/*
 * Provides create, read, update and delete endpoints for printer places, working directly on the
 * EF Core context with no service layer. Listing is filtered and paged in the database. Writes
 * catch any exception and answer 400 with one fixed message, dropping the exception's details.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class PrinterPlaceController : BaseController
    {
        readonly TelviDorDbContext _dbContext;

        public PrinterPlaceController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet]
        public async Task<PaginationObject<PrinterPlace>> GetPaginationObject(int currentPage, int pageSize, string searchingString = null)
        {

            // The identity projection only yields an IQueryable that the optional filter and the
            // paging build on.
            var query = _dbContext.PrinterPlaces.Select(t => t);

            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike is PostgreSQL's case-insensitive LIKE, and wrapping the term in % matches
                // it anywhere in Title.
                query = query.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }

            var paginationResult = new PaginationObject<PrinterPlace>();
            // The count is taken on the filtered query before paging, so it is the total number of
            // matches. For example, page 3 with size 10 skips 20 rows and takes 10.
            paginationResult.ItemsCount = await query.CountAsync();
            paginationResult.Items = await query
                  .Skip((currentPage - 1) * pageSize)
                  .Take(pageSize)
                  .AsNoTracking().ToListAsync();

            return paginationResult;
        }

        [HttpPost]
        public async Task<IActionResult> CreatePrinterPlace([FromBody] PrinterPlace printerPlace)
        {
            try
            {
                // A fresh SyncId is assigned on every create, replacing any value the client sent.
                printerPlace.SyncId = System.Guid.NewGuid();
                _dbContext.Add(printerPlace);
                await _dbContext.SaveChangesAsync();
                return Ok(printerPlace);
            }
            catch (System.Exception)
            {
                return BadRequest("Could not save the record.");
            }
        }

        [HttpPut]
        public async Task<IActionResult> UpdatePrinterPlace([FromBody] PrinterPlace printerPlace)
        {
            try
            {
                // Update attaches the received entity and marks every property modified, so fields
                // the client leaves out are written as their defaults.
                _dbContext.Update(printerPlace);
                await _dbContext.SaveChangesAsync();
                return Ok(printerPlace);
            }
            catch (System.Exception)
            {
                return BadRequest("Could not save the record.");
            }
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeletePrinterPlace(int id)
        {
            try {
                // FindAsync gives null for an unknown id, and that case ends in the catch below
                // with the same save-failure message.
                var deletePrinterPlace = await _dbContext.PrinterPlaces.FindAsync(id);
                _dbContext.Remove(deletePrinterPlace);
                await _dbContext.SaveChangesAsync();
                return Ok();
            }
            catch(System.Exception)
            {
                return BadRequest("Could not save the record.");
            }
        }
    }
}
