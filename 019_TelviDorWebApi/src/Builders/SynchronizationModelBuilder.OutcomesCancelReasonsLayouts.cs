/*
 * Loads rows flagged with NeedSync from three tables and turns them into synchronization DTOs
 * returned as IDto sequences. Each query runs on the shared _dbContext and is fully loaded into a
 * list before returning, and linked entities are sent by their ArticulId.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.Infrastructure;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder: ISynchronizationModelBuilder
    {
		/// <summary>
		/// The only query here capped at BATCH_SIZE rows; each outcome carries its items nested,
		/// with ingredient and warehouse given by ArticulId.
		/// </summary>
		public async Task<IEnumerable<IDto>> GetOrderOutcomes()
		=> await _dbContext.OrderOutComes
					.Where(x => x.NeedSync)
					.Take(BATCH_SIZE)
					.Select(outcome => new OrderOutcomeDto
					{
						Id = outcome.Id,
						OrderId = outcome.Order.ArticulId,
						Entity = (int)outcome.Entity,
						WorkerPersonalOrderId = outcome.WorkerPersonalOrderId,
						CreatedAt = outcome.Created,
						Items = outcome.OrderOutComeItems.Select(t => new OrderOutcomeItemDto
						{
							Id = t.Id,
							IngredientId = t.Ingredient.ArticulId,
							LossCount = t.LossCount,
							TotalConsumeCount = t.TotalConsumeCount,
							SelfPrice = t.SelfPrice,
							WarehouseId = t.Warehouse.ArticulId
						})
					}).ToListAsync();
		/// <summary>
		/// Returns every flagged cancel reason with no batch cap; the account is referenced by its
		/// ArticulId.
		/// </summary>
		public async Task<IEnumerable<IDto>> GetCancelReasons()
			=> await _dbContext.CancelReasons
				.Where(t => t.NeedSync)
				.Select(t => new CancelReasonDto
				{
					Title = t.Title,
					Id = t.Id,
					IsActive = t.IsActive,
					IsDeleted = t.IsDeleted,
					SyncId = t.SyncId,
					ShouldWriteOffStock = t.ShouldWriteOffStock,
					AccountId = t.Account.ArticulId,
					RequiresComment = t.RequiresComment
				}).ToListAsync();

		/// <summary>
		/// Returns every flagged layout with no cap; Background is wrapped in an ImageDto built
		/// from the stored value.
		/// </summary>
		public async Task<IEnumerable<IDto>> GetHallLayouts()
			=> await _dbContext.HallLayouts
				.Where(x=>x.NeedSync)
				.Select(x => new HallLayoutDto
				{
					Background = new ImageDto(x.Background),
					Cells = x.Cells,
					Id = x.Id,
					IsActive = x.IsActive,
					IsDeleted = x.IsDeleted,
					StaColumns = x.StaColumns,
					StaRows = x.StaRows,
					SyncId = x.SyncId,
					Title = x.Title
				}).ToListAsync();
	}
}
