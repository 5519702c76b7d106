/*
 * Lists and overwrites the per-order-type percent rows through the database context alone, with no
 * other service involved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class OrderTypePercentController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        public OrderTypePercentController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet]
        public async Task<IEnumerable<OrderTypePercent>> GetList()
        {
            // Loads the whole table without filtering or paging.
            var orderTypePercents = await _dbContext.OrderTypePercents.ToListAsync();
            return orderTypePercents;
        }

        [HttpPut]
        public async Task<IActionResult> Update([FromBody] OrderTypePercent orderTypePercent)
        {
            // Marks the posted entity as modified by its key, so all of its properties overwrite
            // the stored row with that key.
            _dbContext.OrderTypePercents.Update(orderTypePercent);
            await _dbContext.SaveChangesAsync();
            return Ok();
        }
    }
}
