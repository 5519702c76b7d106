/*
 * Stores a user's payment cards, each with a title, card number, expiry and auto-withdrawal flag.
 * Live cards are listed as DTOs ordered by Id. After creation only the title and the
 * auto-withdrawal flag can change, and deletion is soft, through IsDeleted.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class UserCardController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;

        public UserCardController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet("all")]
        public async Task<IEnumerable<UserCardDto>> GetAll()
        {
            // The projection runs inside the database query, so only the listed columns are read.
            return await _dbContext.UserCards
                .Where(x => !x.IsDeleted)
                .OrderBy(x => x.Id)
                .Select(x => new UserCardDto
                {
                    Id = x.Id,
                    Title = x.Title,
                    CardNumber = x.CardNumber,
                    ExpiredAt = x.ExpiredAt,
                    AutoWithdrawal = x.AutoWithdrawal
                })
                .ToListAsync();
        }

        [HttpPost]
        public async Task<IActionResult> Create([FromBody] UserCardDto dto)
        {
            // No Id is copied from the DTO, so the database assigns it.
            _dbContext.UserCards.Add(new UserCard
            {
                Title = dto.Title,
                CardNumber = dto.CardNumber,
                ExpiredAt = dto.ExpiredAt,
                AutoWithdrawal = dto.AutoWithdrawal
            });
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> Update([FromBody] UserCardUpdateDto dto)
        {
            var card = await _dbContext.UserCards.FindAsync(dto.Id);
            // Card number and expiry stay as created; only these two fields are taken from the
            // update DTO.
            card.Title = dto.Title;
            card.AutoWithdrawal = dto.AutoWithdrawal;
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var card = await _dbContext.UserCards.FindAsync(id);
            // Soft delete: GetAll hides the card afterwards, but the row stays in the table.
            card.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }
    }
}
