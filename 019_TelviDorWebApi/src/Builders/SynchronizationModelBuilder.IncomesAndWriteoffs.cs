/*
 * Builds batches of synchronization DTOs for incomes and inventory write-offs. Each method loads
 * up to BATCH_SIZE records flagged NeedSync together with their items, collects the distinct
 * related ids, and runs one query per related entity type to get an id-to-ArticulId map. It then
 * projects the records into DTOs, replacing local ids with ArticulIds. Both methods share
 * _dbContext and BATCH_SIZE; the income method also uses _mapper to turn a warehouse into its
 * string id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        /// <summary>
        /// Every worker, provider, ingredient and packing id the batch refers to must come back
        /// from its lookup query. Otherwise the dictionary indexer in the projection throws
        /// KeyNotFoundException.
        /// </summary>
        public async Task<IEnumerable<IDto>> BuildIncomeDtos()
        {
            // Warehouse and IncomeItems are included because the projection reads both after this
            // single query has run.
            var data = await _dbContext.Incomes
                .Include(x => x.Warehouse)
                .Include(x => x.IncomeItems)
                .Where(x => x.NeedSync)
                .Take(BATCH_SIZE)
                .ToListAsync();
            // An empty batch returns at once and skips the four lookup queries.
            if (!data.Any())
                return Enumerable.Empty<IncomeDto>();
            // The income's three worker references and every item's worker are merged into one
            // list. For example, an income with WorkerId 5, no canceller, writeoffer 5, and items
            // by workers 5 and 7 yields {5, 7}.
            var workerIds = data.SelectMany(i => new[] {i.WorkerId, i.WorkerCanceledId, i.WorkerWriteoffedId}
                    .Concat(i.IncomeItems.Select(ii => (int?)ii.WorkerId)))
                .Where(id => id.HasValue)
                .Select(id => id.Value) // concat и distinct не могут работать с разными типами
                .Distinct()
                .ToList();
            // Incomes without a provider add nothing, so the provider lookup can be empty.
            var providerIds = data.Where(i => i.ProviderId.HasValue)
                .Select(i => i.ProviderId.Value)
                .Distinct()
                .ToList();
            var ingredientIds = data.SelectMany(i => i.IncomeItems)
                .Select(ii => ii.IngredientId)
                .Distinct()
                .ToList();
            // Only items that have a packing contribute ids here.
            var packingIds = data.SelectMany(i => i.IncomeItems)
                .Where(ii => ii.IngredientPackingId.HasValue)
                .Select(ii => ii.IngredientPackingId.Value)
                .Distinct()
                .ToList();
            // Only Id and ArticulId are selected, so the result is a small map rather than tracked
            // entities. The Contains call becomes an IN list over the collected ids.
            var workers = await _dbContext.Workers
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new { w.Id, w.ArticulId })
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);
            var providers = await _dbContext.Providers
                .Where(p => providerIds.Contains(p.Id))
                .Select(p => new { p.Id, p.ArticulId })
                .ToDictionaryAsync(p => p.Id, p => p.ArticulId);
            // IgnoreQueryFilters lets items still resolve ingredients that the model's global
            // query filters would otherwise hide. The other lookups here apply those filters as
            // normal.
            var ingredients = await _dbContext.Ingredients
                .AsNoTracking()
                .IgnoreQueryFilters()
                .Where(i => ingredientIds.Contains(i.Id))
                .Select(i => new { i.Id, i.ArticulId })
                .ToDictionaryAsync(i => i.Id, i => i.ArticulId);
            var packings = await _dbContext.IngredientPackings
                .Where(p => packingIds.Contains(p.Id))
                .Select(p => new { p.Id, p.ArticulId })
                .ToDictionaryAsync(p => p.Id, p => p.ArticulId);
            // Select is not materialized, so the mapping and dictionary lookups run when the
            // caller enumerates the result. The Id joins the worker id and the record id; worker 5
            // and income 42 give "5.42".
            var incomeDtos = data.Select(i => new IncomeDto
            {
                Id = $"{i.WorkerId}.{i.Id}",
                Identifier = i.Identifier,
                WorkerId = workers[i.WorkerId],
                WorkerCanceledId = i.WorkerCanceledId.HasValue ? workers[i.WorkerCanceledId.Value] : (int?)null,
                WorkerCanceledComment = i.WorkerCanceledComment,
                WorkerWriteoffedId = i.WorkerWriteoffedId.HasValue ? workers[i.WorkerWriteoffedId.Value] : (int?)null,
                WarehouseId = _mapper.Map<Warehouse, string>(i.Warehouse),
                ProviderId = i.ProviderId.HasValue ? providers[i.ProviderId.Value] : (int?)null,
                Status = i.Status.ToString(),
                StartAt = i.StartAt,
                ApprovedAt = i.ApprovedAt,
                CanceledAt = i.CanceledAt,
                CreatedAt = i.CreatedAt,
                Invoice = i.Invoice,
                Note = i.Note,
                InvoiceAt = i.InvoiceAt,
                PaymentDeferredAt = i.PaymentDeferredAt,
                EnteredAt = i.EnteredAt,
                WriteoffedAt = i.WriteoffedAt,
                Items = i.IncomeItems.Select(ii => new IncomeItemDto
                {
                    Id = $"{ii.WorkerId}.{ii.BranchNumber}",
                    WorkerId = workers[ii.WorkerId],
                    IngredientId = ingredients[ii.IngredientId],
                    IngredientPackingId = ii.IngredientPackingId.HasValue
                        ? packings[ii.IngredientPackingId.Value]
                        : (int?)null,
                    StartAmount = ii.StartAmount,
                    Amount = ii.Amount,
                    StartPackingAmount = ii.StartPackingAmount,
                    PackingAmount = ii.PackingAmount,
                    StartPrice = ii.StartPrice,
                    Price = ii.Price,
                    StartAmountLeft = ii.StartAmountLeft,
                    AmountLeft = ii.AmountLeft,
                    StartPackingAmountLeft = ii.StartPackingAmountLeft,
                    PackingAmountLeft = ii.PackingAmountLeft,
                    StartPriceLeft = ii.StartPriceLeft,
                    PriceLeft = ii.PriceLeft,
                    IsDeleted = ii.IsDeleted
                })
            });
            // The result is the lazy projection; enumerating it more than once repeats the mapping
            // over the already loaded data.
            return incomeDtos;
        }

        /// <summary>
        /// Follows the same load, collect, look up and project steps as incomes. It has no
        /// provider, packing or warehouse references.
        /// </summary>
        public async Task<IEnumerable<IDto>> BuildInventoryWriteoffDtos()
        {
            var data = await _dbContext.InventoryWriteoffs
                .Include(x => x.Items)
                .Where(x => x.NeedSync)
                .Take(BATCH_SIZE)
                .ToListAsync();
            if (!data.Any())
                return Enumerable.Empty<InventoryWriteoffDto>();
            // Only the creator and the canceller of each write-off are collected, plus each item's
            // worker. Null cancellers are dropped before Distinct.
            var workerIds = data.SelectMany(i => new[] {i.WorkerId, i.WorkerCanceledId}
                    .Concat(i.Items.Select(ii => (int?)ii.WorkerId)))
                .Where(id => id.HasValue)
                .Select(id => id.Value) // concat и distinct не могут работать с разными типами
                .Distinct()
                .ToList();
            var ingredientIds = data.SelectMany(i => i.Items)
                .Select(ii => ii.IngredientId)
                .Distinct()
                .ToList();
            var workers = await _dbContext.Workers
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new { w.Id, w.ArticulId })
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);
            // As for incomes, query filters are ignored so that items still resolve ingredients
            // the filters would hide.
            var ingredients = await _dbContext.Ingredients
                .AsNoTracking()
                .IgnoreQueryFilters()
                .Where(i => ingredientIds.Contains(i.Id))
                .Select(i => new { i.Id, i.ArticulId })
                .ToDictionaryAsync(i => i.Id, i => i.ArticulId);
            // The DTO Id uses the same "workerId.recordId" format as incomes. WriteoffType and
            // Status are sent as their enum names via ToString.
            var inventoryWriteoffDtos = data.Select(i => new InventoryWriteoffDto
            {
                Id = $"{i.WorkerId}.{i.Id}",
                Identifier = i.Identifier,
                WorkerId = workers[i.WorkerId],
                WorkerCanceledId = i.WorkerCanceledId.HasValue ? workers[i.WorkerCanceledId.Value] : (int?)null,
                WriteoffType = i.WriteoffType.ToString(),
                IsWriteoffLossUsed = i.IsWriteoffLossUsed,
                Status = i.Status.ToString(),
                StartAt = i.StartAt,
                CanceledAt = i.CanceledAt,
                WriteoffAt = i.WriteoffAt,
                LineOut = i.LineOut,
                Note = i.Note,
                Items = i.Items.Select(ii => new InventoryWriteoffItemDto
                {
                    Id = $"{ii.WorkerId}.{ii.BranchNumber}",
                    WorkerId =  workers[ii.WorkerId],
                    IngredientId =  ingredients[ii.IngredientId],
                    IsDeleted = ii.IsDeleted,
                    StartAmount = ii.StartAmount,
                    Amount = ii.Amount,
                    StartIngredientWriteoffCost = ii.StartIngredientWriteoffCost,
                    IngredientWriteoffCost = ii.IngredientWriteoffCost,
                    StartPackingAmount = ii.StartPackingAmount,
                    PackingAmount = ii.PackingAmount,
                    StartPackingWriteoffCost = ii.StartPackingWriteoffCost,
                    PackingWriteoffCost = ii.PackingWriteoffCost,
                    StartOutgoingAmount = ii.StartOutgoingAmount,
                    OutgoingAmount = ii.OutgoingAmount,
                    StartOutgoingCost = ii.StartOutgoingCost,
                    OutgoingCost = ii.OutgoingCost
                })
            });
            // Returns the deferred projection, so a missing lookup key surfaces only when the
            // sequence is enumerated.
            return inventoryWriteoffDtos;
        }
    }
}
