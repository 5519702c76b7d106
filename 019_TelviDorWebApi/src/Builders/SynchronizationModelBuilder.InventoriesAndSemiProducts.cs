/*
 * Builds sync DTOs for inventory write-offs and semi-product creations. Each method loads at most
 * BATCH_SIZE records flagged NeedSync, together with their warehouse and item collections. It then
 * gathers the referenced worker, ingredient and menu item ids and resolves them to ArticulId
 * values, one dictionary query per kind. Finally it maps the records to DTOs, so every reference
 * carries an ArticulId instead of a local database id.
 */
using TelviDor.Application;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Builders
{
	public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
	{
		/// <summary>
		/// Returns an empty sequence when nothing is flagged. Otherwise it returns a deferred
		/// Select, so the mapping runs each time the result is enumerated.
		/// </summary>
		public async Task<IEnumerable<IDto>> CreateInventoryWriteoffDtos()
		{
			var writeoffs = await _dbContext.InventoryWriteoffs.Include(z => z.Items).Include(x => x.Warehouse)
				.Where(x => x.NeedSync)
				.Take(BATCH_SIZE)
				.ToListAsync();

			if (!writeoffs.Any())
				return Enumerable.Empty<InventoryDto>();

			// Both the creating worker and the cancelling worker are collected, skipping nulls.
			// For example, WorkerId 3 and CanceledWorkerId null on one write-off, plus WorkerId 3
			// on another, yields the single id 3.
			var workerIds = writeoffs.SelectMany(i => new int?[] { i.WorkerId, i.CanceledWorkerId }).Where(id => id.HasValue).Select(id => id.Value).Distinct().ToList();
			var ingredientIds = writeoffs.SelectMany(i => i.Items).Select(ii => ii.IngredientId).Distinct().ToList();

			// Projecting only Id and ArticulId keeps the lookup query narrow. A worker id that has
			// no matching row is simply absent from the dictionary.
			var workers = await _dbContext.Workers.Where(w => workerIds.Contains(w.Id)).Select(w => new { w.Id, w.ArticulId }).ToDictionaryAsync(w => w.Id, w => w.ArticulId);
			// IgnoreQueryFilters brings back ingredients that a global query filter would
			// otherwise hide, so items that still point at them can be resolved.
			var ingredients = await _dbContext.Ingredients.AsNoTracking().IgnoreQueryFilters().Where(i => ingredientIds.Contains(i.Id)).Select(i => new { i.Id, i.ArticulId }).ToDictionaryAsync(i => i.Id, i => i.ArticulId);

			return writeoffs.Select(i => new InventoryDto
			{
				Id = i.ArticulId,
				Code = i.Code,
				WarehouseId = i.Warehouse.ArticulId,
				Activate = i.Activate,
				DateTime = i.DateTime,
				Comment = i.Comment,
				TotalSum = i.TotalSum,
				WorkerId = i.WorkerId is int wid && workers.TryGetValue(wid, out var workerArticleId) ? workerArticleId : null,
				Deleted = i.Deleted,
				CanceledWorkerId = i.CanceledWorkerId is int cwid && workers.TryGetValue(cwid, out var canceledArticleId) ? canceledArticleId : null,
				CanceledDateTime = i.CanceledDateTime,
				Items = i.Items.Select(ii => new InventoryItemDto
				{
					IngredientId = ingredients[ii.IngredientId],
					Expiration = ii.Expiration,
					Price = ii.Price,
					Count = ii.Count,
					EndsCount = ii.EndsCount,
					Note = ii.Note,
					WriteOffCount = ii.WriteOffCount,
					WriteOffReason = ii.WriteOffReason
				}).ToList()
			});
		}

		public async Task<IEnumerable<IDto>> CreateSemiProductCreationDtos()
		{
			var semiProductCreations = await _dbContext.SemiProductCreationContainers
				.Include(x => x.CreateWarehouse)
				.Include(x => x.InputItems)
				.Include(x => x.OutputItems)
				.Where(x => x.NeedSync)
				.Take(BATCH_SIZE)
				.ToListAsync();

			if (!semiProductCreations.Any())
				return Enumerable.Empty<SemiProductCreationDto>();

			// Works the same way as the write-off collection above, using null checks on the
			// nullable worker ids.
			var workerIds = semiProductCreations.SelectMany(i => new[] { i.WorkerId, i.CanceledWorkerId }).Where(x => x != null).Select(x => x.Value).Distinct().ToList();
			var ingredientIds = semiProductCreations.SelectMany(i => i.InputItems).Select(ii => ii.IngredientId).Distinct().ToList();
			var menuItemIds = semiProductCreations.SelectMany(i => i.OutputItems).Select(ii => ii.SemiMenuItemId).Distinct().ToList();

			var workers = await _dbContext.Workers.Where(w => workerIds.Contains(w.Id)).Select(w => new { w.Id, w.ArticulId }).ToDictionaryAsync(w => w.Id, w => w.ArticulId);
			var ingredients = await _dbContext.Ingredients.IgnoreQueryFilters().AsNoTracking().Where(i => ingredientIds.Contains(i.Id)).Select(i => new { i.Id, i.ArticulId }).ToDictionaryAsync(i => i.Id, i => i.ArticulId);
			// Unlike the ingredient lookup, this query keeps global query filters. Output items
			// whose menu item is filtered out therefore fail at the indexer lookup below.
			var menuItems = await _dbContext.MenuItems.Where(i => menuItemIds.Contains(i.Id)).Select(i => new { i.Id, i.ArticulId }).ToDictionaryAsync(i => i.Id, i => i.ArticulId);

			// Input items resolve through the ingredients dictionary and output items through the
			// menu items dictionary. Both use indexers, which throw on a missing key.
			var dtos = semiProductCreations.Select(i => new SemiProductCreationDto
			{
				Id = i.ArticulId,
				Code = i.Code,
				WarehouseId = i.CreateWarehouse.ArticulId,
				Activate = i.Activate,
				DateTime = i.DateTime,
				TotalInputSum = i.TotalInputSum,
				TotalOutputSum = i.TotalOutputSum,
				WorkerId = i.WorkerId is int wid && workers.TryGetValue(wid, out var workerArticleId) ? workerArticleId : null,
				Deleted = i.Deleted,
				CanceledWorkerId = i.CanceledWorkerId is int cwid && workers.TryGetValue(cwid, out var canceledArticleId) ? canceledArticleId : null,
				CanceledDateTime = i.CanceledDateTime,
				InputItems = i.InputItems.Select(ii => new SemiProductCreationInputItemDto
				{
					IngredientId = ingredients[ii.IngredientId],
					Price = ii.Price,
					Count = ii.Count,
					ProductionDate = ii.ProductionDate,
					ExpirationDate = ii.ExpirationDate,
					EndsCount = ii.EndsCount,
					HasBeenReturned = ii.HasBeenReturned,
					ReturningReason = ii.ReturningReason
				}).ToList(),
				OutputItems = i.OutputItems.Select(ii => new SemiProductCreationOutputItemDto
				{
					SemiMenuItemId = menuItems[ii.SemiMenuItemId],
					Price = ii.Price,
					Count = ii.Count,
					ExpirationTime = ii.ExpirationTime,
					EndsCount = ii.EndsCount,
					HasBeenReturned = ii.HasBeenReturned,
					ReturningReason = ii.ReturningReason,
					Weight = ii.Weight,
					SemiProductExpirationTime = ii.SemiProductExpirationTime,
					VendingExpirationTime = ii.VendingExpirationTime,
					CalculatedPrimeCost = ii.CalculatedPrimeCost
				}).ToList()
			});

			// Like the write-off result, this Select is not materialized before it is returned.
			return dtos;
		}
	}
}
