/*
 * Manages stored Yandex map token records over HTTP through the EF Core context. It supports
 * listing, fetching, creating, editing and deleting them, plus two actions that zero a token's
 * daily usage or flip its disabled flag. Each single-record action loads the row by primary key,
 * changes the tracked entity and saves once. A missing id returns 404 before anything is changed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class YandexMapTokenController : BaseController
    {
        /// <summary>
        /// Per-request context that every action reads and writes through; changes reach the
        /// database only on the SaveChangesAsync call at the end of each action.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        public YandexMapTokenController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet]
        public async Task<System.Collections.Generic.List<YandexMapToken>> GetAll()
        {
            // Nothing is saved here, so AsNoTracking skips change tracking. Descending Id puts the
            // newest rows first.
            return await _dbContext.YandexMapTokens
                .AsNoTracking()
                .OrderByDescending(t => t.Id)
                .ToListAsync();
        }

        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            // FindAsync looks up by primary key and may return an already tracked instance without
            // querying; null becomes 404.
            var token = await _dbContext.YandexMapTokens.FindAsync(id);
            if (token == null)
            {
                return NotFound();
            }
            return Ok(token);
        }

        [HttpPost]
        public async Task<IActionResult> Create([FromBody] YandexMapToken token)
        {
            // Both stamps use server local time. ResetAt is the start of the next day, so a create
            // at 15:30 gets the following 00:00.
            token.Created = DateTime.Now;
            token.ResetAt = DateTime.Now.Date.AddDays(1);
            _dbContext.YandexMapTokens.Add(token);
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> Update([FromBody] YandexMapToken token)
        {
            // Only four fields are copied onto the tracked row below, so Created, ResetAt and
            // UsedToday keep their stored values whatever the body sends.
            var existing = await _dbContext.YandexMapTokens.FindAsync(token.Id);
            if (existing == null)
            {
                return NotFound();
            }
            existing.Token = token.Token;
            existing.Type = token.Type;
            existing.DailyLimit = token.DailyLimit;
            existing.IsDisabled = token.IsDisabled;
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var token = await _dbContext.YandexMapTokens.FindAsync(id);
            if (token == null)
            {
                return NotFound();
            }
            _dbContext.YandexMapTokens.Remove(token);
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpPut("{id}/reset-counter")]
        public async Task<IActionResult> ResetCounter(int id)
        {
            var token = await _dbContext.YandexMapTokens.FindAsync(id);
            if (token == null)
            {
                return NotFound();
            }
            // Same next-midnight rule as Create; the updated entity is returned rather than
            // Result.Success.
            token.UsedToday = 0;
            token.ResetAt = DateTime.Now.Date.AddDays(1);
            await _dbContext.SaveChangesAsync();
            return Ok(token);
        }

        [HttpPut("{id}/toggle-disabled")]
        public async Task<IActionResult> ToggleDisabled(int id)
        {
            var token = await _dbContext.YandexMapTokens.FindAsync(id);
            if (token == null)
            {
                return NotFound();
            }
            // Flips the stored value, so a second call restores the original state.
            token.IsDisabled = !token.IsDisabled;
            await _dbContext.SaveChangesAsync();
            return Ok(token);
        }
    }
}
