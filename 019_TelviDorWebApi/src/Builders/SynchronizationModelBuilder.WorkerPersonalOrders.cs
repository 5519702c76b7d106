/*
 * Takes up to BATCH_SIZE worker personal orders flagged NeedSync, with their items, and maps them
 * to DTOs that carry ArticulIds instead of database ids. Creator and product ids for the whole
 * batch are resolved with one dictionary query each, so the per-order loop only does in-memory
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Mapper.V2;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        public async Task<IEnumerable<IDto>> GetWorkerPersonalOrders()
        {
            var list = await _dbContext.WorkerPersonalOrders
                .Where(x => x.NeedSync)
                .Include(f => f.WorkerPersonalOrderItems)
                .Take(BATCH_SIZE)
                .ToListAsync();

            // An empty batch returns early, skipping both lookup queries.
            if (!list.Any())
                return Enumerable.Empty<WorkerPersonalOrderDto>();

            var workerIds = list.Select(o => o.WorkerCreatedId).Distinct().ToList();
            var productIds = list.SelectMany(o => o.WorkerPersonalOrderItems).Select(i => i.ProductId).Distinct().ToList();

            // Only Id and ArticulId are selected, so full worker rows are never loaded.
            var workers = await _dbContext.Workers
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new { w.Id, w.ArticulId })
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            var products = await _dbContext.Products
                .Where(p => productIds.Contains(p.Id))
                .Select(p => new { p.Id, p.ArticulId })
                .ToDictionaryAsync(p => p.Id, p => p.ArticulId);

            var dtos = new List<WorkerPersonalOrderDto>();

            foreach (var order in list)
            {

                var dto = order.MapPersonalOrder();
                
                
                // A null creator id is looked up as 0. The workers lookup maps each id to that
                // worker's ArticulId; ids missing from Workers become 0.
                dto.WorkerId = workers.GetValueOrDefault(order.WorkerCreatedId??0);
                foreach (var item in dto.Items)
                {

                    // The mapped ProductId is replaced in place, e.g. 12 becomes 500 if product 12
                    // has ArticulId 500; ids missing from Products become 0.
                    item.ProductId = products.GetValueOrDefault(item.ProductId);
                }
                dtos.Add(dto);
            }

            return dtos;
        }
    }
}
