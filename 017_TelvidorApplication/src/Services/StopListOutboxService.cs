/*
 * Turns stop list rows into outbox records, one for each row whose product has a positive
 * ArticulId, and saves them all with one call.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class StopListOutboxService : IStopListOutboxService
    {
        private readonly TelviDorDbContext _dbContext;

        public StopListOutboxService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// A row gets no record if its product is missing or has an ArticulId of zero or less.
        /// Several rows for the same product each get their own record.
        /// </summary>
        public async Task AddOutboxStopList(IEnumerable<ProductStopList> stopLists)
        {
            var productsIdList = stopLists.Select(t => t.ProductId);

            // Only the ArticulId and Title are kept for each product, keyed by its Id.
            var products = await _dbContext.Products.Where(p => productsIdList.Contains(p.Id))
                .Where(p => p.ArticulId > 0)
                .ToDictionaryAsync(t => t.Id, t => (ArticulId: t.ArticulId, Title: t.Title));
            foreach (var sl in stopLists)
            {
                if (!products.TryGetValue(sl.ProductId, out var product))
                {
                    continue;
                }
                var stopListOutbox = new StopListOutbox()
                {
                    ArticulId = product.ArticulId,
                    Quantity = sl.Remainder,
                    IsUnlimited = !sl.IsActive,
                    Timestamp = sl.LastUpdatedAt,
                    ProductId = sl.ProductId,
                    ProductName = product.Title
                };
                _dbContext.StopListOutboxes.Add(stopListOutbox);
            }
            await _dbContext.SaveChangesAsync();
        }
    }
}
