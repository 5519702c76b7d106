/*
 * Exposes the stored order number provider rows over HTTP: list them all, fetch one by order type,
 * or overwrite one. Reads and writes go straight through the database context. The injected
 * IOrderNumberProvider service is used only after an update, when its LoadInitial is awaited so
 * the service runs again against the saved rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class OrderNumberProviderController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IOrderNumberProvider _orderNumberProviderService;

        public OrderNumberProviderController(TelviDorDbContext dbContext, IOrderNumberProvider orderNumberProviderService)
        {
            _dbContext = dbContext;
            _orderNumberProviderService = orderNumberProviderService;
        }

        [HttpGet]
        public async Task<List<OrderNumberProvider>> GetOrderNumberProviders()
        {
            var ordersNumberProvider = await _dbContext.OrderNumberProviders.ToListAsync();
            return ordersNumberProvider;
        }

        [HttpGet("{orderType}")]
        public async Task<OrderNumberProvider> GetOrderNumber(OrderType orderType)
        {
            // Returns the first row for the order type, or null when there is none. No ordering is
            // applied, so if an order type has duplicate rows, which one comes back is not fixed.
            var orderNumberProvider =
                await _dbContext.OrderNumberProviders.FirstOrDefaultAsync(x => x.OrderType == orderType);
            return orderNumberProvider;
        }

        [HttpPut]
        public async Task<IActionResult> UpdateOrderNumber([FromBody] OrderNumberProvider orderNumberProvider)
        {
            // Update attaches the posted entity as modified by its key. Every property from the
            // request body is written to that row, not only the fields that changed.
            _dbContext.Update(orderNumberProvider);
            await _dbContext.SaveChangesAsync();
            // Runs only after SaveChangesAsync has finished, so LoadInitial starts once the new
            // values are stored.
            await _orderNumberProviderService.LoadInitial();
            return Ok();
        }
    }
}
