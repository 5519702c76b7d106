/*
 * Provides list, create, update and delete endpoints for suggestion comments, working on the
 * database context directly with no service layer between. Every write action saves at once with
 * SaveChangesAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class SuggestionCommentController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;

        public SuggestionCommentController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet("all")]
        public async Task<List<SuggestionComment>> GetAll()
        {
            return await _dbContext.SuggestionComments.ToListAsync();
        }

        [HttpPut]
        public async Task<IActionResult> Update(SuggestionComment suggestionComment)
        {
            // FindAsync returns a tracked entity, so the assignments below mark those properties
            // modified and SaveChangesAsync writes just them; only Priortiy and Title are taken
            // from the request.
            var model = await _dbContext.SuggestionComments.FindAsync(suggestionComment.Id);

            model.Priortiy = suggestionComment.Priortiy;
            model.Title = suggestionComment.Title;

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpPost]
        public async Task<IActionResult> Create(SuggestionComment suggestionComment)
        {
            // Add marks the posted entity as new, so the following save inserts it as sent.
            _dbContext.SuggestionComments.Add(suggestionComment);

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            // Removing a fresh instance that holds only the key attaches it as deleted, so EF Core
            // deletes by Id without loading the row first.
            _dbContext.SuggestionComments.Remove(new SuggestionComment
            {
                Id = id
            });

            await _dbContext.SaveChangesAsync();

            return NoContent();
        }
    }
}
