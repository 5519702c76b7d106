/*
 * Manages unit types as a soft-deleted list, offering a full listing, a paged search, creation and
 * renaming. Titles are trimmed and kept unique among non-deleted rows. Rows marked as system types
 * can be neither renamed nor deleted. Deletion sets IsDeleted instead of removing the row, and
 * every query filters on that flag, so a deleted title becomes free to reuse.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
namespace TelviDor.WebApi.Controllers
{
    public class UnitTypeController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;

        public UnitTypeController(TelviDorDbContext dbContext) =>
            _dbContext = dbContext;

        [HttpGet("all")]
        public Task<List<UnitType>> GetAllUnitTypes()
        {
            // Read-only listing of live types sorted by title, with no change tracking.
            return _dbContext.UnitTypes.AsNoTracking().Where(t => !t.IsDeleted).OrderBy(t => t.Title).ToListAsync();
        }
        
        [HttpGet]
        public async Task<PaginationObject<UnitType>> GetUnitTypes(int currentPage, int pageSize, string searchingString = null)
        {
            var items = _dbContext.UnitTypes.Where(c => c.IsDeleted == false);
            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike matches case-insensitively, and the surrounding % signs match the term
                // anywhere in the title, so "gram" finds "Kilogram".
                items = items.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }
            var paginationObject = new PaginationObject<UnitType>();
            // Counted on the filtered query before paging, so ItemsCount is the total number of
            // matches, not the size of the page.
            paginationObject.ItemsCount = await items.CountAsync();
            paginationObject.Items = await items
                .Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync();
            return paginationObject;
        }

        [HttpPost]
        public async Task<IActionResult> Create([FromBody] UnitType unitType)
        {
            unitType.Title = unitType.Title.Trim();
            // The trimmed title is compared exactly against live rows only, so a deleted row with
            // the same title does not block creation.
            if (await _dbContext.UnitTypes.AnyAsync(t => t.Title == unitType.Title && !t.IsDeleted))
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint, null));
            }
            _dbContext.UnitTypes.Add(unitType);
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> Update([FromBody] UnitType incomingUnitType)
        {
            var unitType = await _dbContext.UnitTypes.FindAsync(incomingUnitType.Id);
            // System types are refused with a bare 400 before any title check runs.
            if (unitType.SystemUnitType == SystemUnitType.System)
            {
                return BadRequest();
            }
            incomingUnitType.Title = incomingUnitType.Title.Trim();
            // The row itself is excluded, so saving an unchanged title succeeds.
            if (await _dbContext.UnitTypes.AnyAsync(t => t.Title == incomingUnitType.Title && !t.IsDeleted && t.Id != incomingUnitType.Id))
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint, null));
            }
            // Only Title is copied; every other incoming field is ignored, and the tracked entity
            // from FindAsync is the one saved.
            unitType.Title = incomingUnitType.Title;
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }
        
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var unitType = await _dbContext.UnitTypes.FindAsync(id);
            if (unitType.SystemUnitType == SystemUnitType.System)
            {
                return BadRequest();
            }
            // Soft delete: the row stays in the table and the method answers 204.
            unitType.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            return NoContent();
        }
    }
}
