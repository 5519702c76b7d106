/*
 * Serves kitchen display screens: it moves order items through cooking states while attaching
 * marking labels, confirms removed items and strips their labels from the order's remaining items,
 * and returns items, settings and outbox messages for the calling screen. Most endpoints find the
 * screen's terminal row by the token from GetTerminalToken, and return empty data or BadRequest
 * when the token is missing. State and label changes go through the shared TelviDorDbContext.
 * Outbox reads, acknowledgements and settings updates go to IKDSOutboxService, and kitchen item
 * lists come from IOrderGetService.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using TelviDor.Shared;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Services;
using TelviDor.Domain;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using Microsoft.Extensions.Logging;
using Telvidor.Application.Extensions;
using Newtonsoft.Json;
using Npgsql;
using NpgsqlTypes;

namespace TelviDor.WebApi.Controllers;

public class KDSController : BaseController
{
	private readonly TelviDorDbContext _dbContext;
	private readonly ILogger<KDSController> _logger;
	private readonly IOrderGetService _orderGetService;
	private readonly IKDSOutboxService _kdsOutboxService;

	public KDSController(
		TelviDorDbContext dbContext,
		ILogger<KDSController> loger,
		IOrderGetService orderGetService,
		IKDSOutboxService kdsOutboxService)
	{
		_dbContext = dbContext;
		_logger = loger;
		_orderGetService = orderGetService;
		_kdsOutboxService = kdsOutboxService;
	}

	[HttpPost("state")]
	public async Task<IActionResult> UpdateKDSItemState(UpdateOrderItemStateDto dto)
	{
		// Items are loaded into a dictionary keyed by id, so ids in the request that match no row
		// are skipped in the loop below rather than failing the request.
		var idList = dto.OrderItems.Select(t=>t.Id);
		var orderItems = await _dbContext.OrderItems
			.Where(f=>idList.Contains(f.Id))
			.ToDictionaryAsync(t=>t.Id);

		var productsId = orderItems.Select(t=>t.Value.ProductId).Distinct();

		// Only products flagged UseLabel are loaded, so labels sent for any other product are
		// ignored and just the state change is applied.
		var products = await _dbContext.Products
			.Where(t=>productsId.Contains(t.Id))
			.Where(f=>f.UseLabel)
			.Select(f=>new { f.Id, f.Title })
			.ToDictionaryAsync(t=>t.Id);

		foreach (var d in dto.OrderItems)
		{
			if (!orderItems.ContainsKey(d.Id)) continue;

			var orderItem = orderItems[d.Id];

			if (d.Labels != null && d.Labels.Any() && products.TryGetValue(orderItem.ProductId, out var product))
			{
				// On failure the method returns before SaveChangesAsync, so changes already made
				// to earlier items in this request are not saved.
				var labelsResult = await _dbContext.CurrentLabelsAlreadUsed(d.Labels);
				if (!labelsResult.IsSuccess)
				{
					return BadRequest(Result.CreateFail(labelsResult.ErrorCode,
						$"Маркировки для продукта:{product.Title}/{product.Id} уже встречаются в заказе"));
				}

				orderItem.Labels ??= [];
				var labelsCount = orderItem.Labels.Length;

				// The stored labels plus the new ones must exactly match the item count. For
				// example, with Count 3 and one stored label, two new labels pass, while one or
				// three return the count mismatch error.
				if (orderItem.Count != d.Labels.Length + labelsCount)
				{
					return BadRequest(Result.CreateFail(Constants.OrderItemsCountDoesntMatchLabelsCount, null));
				}

				orderItem.Labels = orderItem.Labels.Concat(d.Labels).ToArray();
			}

			// The state is set on every found item, whether or not it carries labels.
			orderItem.OrderItemState = dto.State;

			if (orderItem.OrderItemState == OrderItemState.Cooking)
			{
				orderItem.StartedCookingAt = DateTime.Now;
			}
			else if (orderItem.OrderItemState == OrderItemState.Ready)
			{
				orderItem.CompletedDateAt = DateTime.Now;
				// An item that goes straight to Ready without passing through Cooking gets its
				// start time set to its completion time, which gives a cooking time of zero.
				orderItem.StartedCookingAt = orderItem.StartedCookingAt ?? orderItem.CompletedDateAt;
			}
		}

		await _dbContext.SaveChangesAsync();
		return Ok(Result.Success);
	}

	[HttpPut("removed-items/confirm")]
	public async Task<IActionResult> MakeRemovedOrderItemsReaded(
		[FromBody] RemovedItemConfirmDto removedItemConfirmDto)
	{
		var idList = removedItemConfirmDto.OrderItems.Select(t=>t.Id);
		var removedOrderItems = await _dbContext.RemovedOrderItems
			.Where(f=>idList.Contains(f.Id))
			.ToDictionaryAsync(t=>t.Id);

		var productsId = removedOrderItems.Select(t=>t.Value.ProductId).Distinct();

		var products = await _dbContext.Products
			.Where(t=>productsId.Contains(t.Id))
			.Where(f=>f.UseLabel)
			.Select(f=>new { f.Id, f.Title })
			.ToDictionaryAsync(t=>t.Id);

		// An empty match is logged and treated as success, so a repeated confirmation does not
		// fail.
		if (!removedOrderItems.Any())
		{
			_logger.LogWarning("MakeRemovedOrderItemsReaded не удалось найти ни один removed");
			return Ok(Result.Success);
		}

		// The set of known labels comes from the order of the first found removed item, and it
		// includes labels on both current and removed items of that order.
		var orderId = removedOrderItems.First().Value.OrderId;
		var order = await _dbContext.Orders
			.Where(t => t.Id == orderId)
			.Select(t => new
			{
				LabelsFromOrderItems = t.OrderItems.Select(oi => oi.Labels),
				LabelsFromRemovedOrderItems = t.RemovedOrderItems.Select(r => r.Labels)
			})
			.FirstOrDefaultAsync();

		var orderLabels = order.LabelsFromOrderItems
			.Concat(order.LabelsFromRemovedOrderItems)
			.Where(labels => labels != null);
		var existingLabels = new HashSet<string>(orderLabels
			.SelectMany(labels => labels));

		using var tran = await _dbContext.Database.BeginTransactionAsync();

		try
		{
			foreach (var d in removedItemConfirmDto.OrderItems)
			{
				if (!removedOrderItems.ContainsKey(d.Id))
				{
					_logger.LogWarning("removed-items notification readed item not found  {Id}", d.Id);
					continue;
				}

				var removedOrderItem = removedOrderItems[d.Id];

				// Labels are checked only for labelled products and only when the order holds at
				// least one label. Otherwise the item is just marked as read.
				if (d.Labels != null && d.Labels.Any() && products.TryGetValue(removedOrderItem.ProductId, out var product) && existingLabels.Any())
				{
					foreach (var label in d.Labels)
					{
						if (!existingLabels.Contains(label))
						{
							// Returning here leaves the transaction uncommitted, so disposing it
							// rolls back the label SQL already run for earlier items in this loop.
							return BadRequest(Result.CreateFail(Constants.UnableConfirmRemovedOrderItem_LabelDoesntExist,
								$"Маркировка {label} для продукта:{product.Title}/{product.Id} не удалось найти"));
						}
					}

					removedOrderItem.Labels = d.Labels;
					// The SQL runs right away inside the open transaction, while the Labels and
					// RemovedState changes are written by the SaveChangesAsync below.
					await RemoveLabelsFromOrderItem(removedOrderItem, d);
				}

				removedOrderItem.RemovedState = RemovedOrderItemState.Readed;
			}

			await _dbContext.SaveChangesAsync();
			await tran.CommitAsync();
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Error while update desktop order");
			await tran.RollbackAsync();
			return BadRequest(Result.CreateFail(Constants.SomethingWentWrong, null));
		}

		return Ok(Result.Success);
	}

	/// <summary>
	/// Updates the rows of the same order and product whose label arrays overlap (&amp;&amp;) the
	/// confirmed labels, and sets each array to its set difference. For example, {A,B,C} minus {B}
	/// becomes {A,C}. Because EXCEPT is a set operation, duplicates are dropped and the order of
	/// elements is not kept.
	/// </summary>
	private async Task RemoveLabelsFromOrderItem(RemovedOrderItem removedItem, KDSOrderItemLabelDto dto)
	{
		await _dbContext.Database.ExecuteSqlRawAsync(
			@"
                UPDATE ""OrderItems""
                SET ""Labels"" = array(
                    SELECT unnest(""Labels"")
                    EXCEPT
                    SELECT unnest(@labels)
                )
                WHERE ""OrderId"" = @orderId
                  AND ""ProductId"" = @productId
                  AND ""Labels"" && @labels
            ",
			new NpgsqlParameter<string[]>("labels", dto.Labels.ToArray()){NpgsqlDbType = NpgsqlDbType.Array | NpgsqlDbType.Text},
			new NpgsqlParameter<int>("orderId", removedItem.OrderId){NpgsqlDbType = NpgsqlDbType.Integer},
			new NpgsqlParameter<int>("productId", removedItem.ProductId){NpgsqlDbType = NpgsqlDbType.Integer}
		);
	}

	[HttpGet]
	public async Task<KDSItemsResponse> GetKDSItems(bool readyState = false, int lastNMinutes = 360)
	{
		// A missing token returns an empty list with sequence 0, not an error.
		var terminalToken = GetTerminalToken();
		if (string.IsNullOrEmpty(terminalToken))
		{
			return new KDSItemsResponse
			{
				Items = [],
				CurrentSequence = 0
			};
		}

		var terminal = await _dbContext.Terminals
			.AsNoTracking()
			.FirstOrDefaultAsync(t => t.Token == terminalToken);

		// Also covers a terminal that is not found, since both null-conditional reads then give
		// null.
		if (terminal?.KDSProductIds == null && terminal?.KDSComboProductIds == null)
		{
			return new KDSItemsResponse
			{
				Items = [],
				CurrentSequence = 0
			};
		}

		// Plain product ids and combo product ids are merged into one filter for the kitchen
		// positions.
		var idList = (terminal.KDSProductIds ?? []).Concat(terminal.KDSComboProductIds ?? []);

		var orderKitchenList = await _orderGetService.GetUIKitchenPositions(idList, readyState, lastNMinutes);
		// This is the highest outbox sequence number stored for this terminal, or 0 when it has
		// none. The nullable cast lets MaxAsync return null on an empty set instead of throwing.
		var currentSequence = await _dbContext.KDSOutboxMessages
			.Where(m => m.TerminalId == terminal.Id)
			.MaxAsync(m => (long?)m.SequenceNumber) ?? 0;

		return new KDSItemsResponse
		{
			Items = orderKitchenList,
			CurrentSequence = currentSequence
		};
	}

	[HttpGet("terminal/settings")]
	public async Task<ActionResult<KDSSettingsDto>> GetTerminalKDSSettings()
	{
		var terminalToken = GetTerminalToken();
		if (string.IsNullOrEmpty(terminalToken))
		{
			return Ok(new KDSSettingsDto
			{
				ProductIds = [],
				ComboProductIds = []
			});
		}

		var terminal = await _dbContext.Terminals
			.AsNoTracking()
			.FirstOrDefaultAsync(t => t.Token == terminalToken);

		if (terminal == null)
		{
			return Ok(new KDSSettingsDto
			{
				ProductIds = [],
				ComboProductIds = []
			});
		}

		// List fields default to empty arrays, but ComboProducts stays null when no JSON is
		// stored.
		return Ok(new KDSSettingsDto
		{
			ProductIds = terminal.KDSProductIds ?? [],
			ComboProductIds = terminal.KDSComboProductIds ?? [],
			ComboProducts = string.IsNullOrEmpty(terminal.KDSComboProductsJson)
				? null
				: JsonConvert.DeserializeObject<IEnumerable<KDSComboProductDto>>(terminal.KDSComboProductsJson),
			PrintProductIds = terminal.KDSPrintProductIds ?? []
		});
	}

	[HttpPut("terminal/settings")]
	public async Task<IActionResult> UpdateTerminalKDSSettings([FromBody] UpdateKDSSettingsDto dto)
	{
		var terminalToken = GetTerminalToken();
		if (string.IsNullOrEmpty(terminalToken))
		{
			return BadRequest(Result.CreateFail(Constants.SomethingWentWrong, "Terminal token not found"));
		}

		// The token is passed on as is. Finding the terminal and handling an unknown token are
		// left to the outbox service.
		await _kdsOutboxService.UpdateTerminalSettings(terminalToken, dto.ProductIds, dto.ComboProductIds, dto.ComboProducts, dto.PrintProductIds);

		return Ok(Result.Success);
	}

	[HttpGet("outbox")]
	public async Task<IEnumerable<KDSOutboxMessageDto>> GetOutboxMessages(
		[FromQuery] long? afterSequence = null,
		[FromQuery] int limit = 100)
	{
		var terminalToken = GetTerminalToken();
		if (string.IsNullOrEmpty(terminalToken))
		{
			return [];
		}

		// With no afterSequence given, the service receives null. The limit is 100 unless the
		// query sets it.
		var messages = await _kdsOutboxService.GetPendingMessages(terminalToken, afterSequence, limit);
		return messages;
	}

	[HttpPost("outbox/ack")]
	public async Task<IActionResult> AcknowledgeMessages([FromBody] AckKDSMessagesDto dto)
	{
		var terminalToken = GetTerminalToken();
		if (string.IsNullOrEmpty(terminalToken))
		{
			return BadRequest(Result.CreateFail(Constants.SomethingWentWrong, "Terminal token not found"));
		}

		await _kdsOutboxService.AcknowledgeMessages(terminalToken, dto.MessageIds);
		return Ok(Result.Success);
	}
	
	/// <summary>
	/// Frees the calling screen's seat among the KDS screens the licence allows, as closing its
	/// hub connection does (CommonHub.OpenSession counts the terminals that have a connection).
	/// </summary>
	[HttpPost("release")]
	public async Task<IActionResult> ReleaseSlot([FromServices] ITerminalService terminalService)
	{
		var terminalToken = GetTerminalToken();
		if (string.IsNullOrEmpty(terminalToken))
		{
			return BadRequest(Result.CreateFail(Constants.SomethingWentWrong, "Terminal token not found"));
		}

		// A token that matches no terminal, or a terminal with no connection, still gets success
		// without any change.
		var connectionId = await _dbContext.Terminals.Where(t => t.Token == terminalToken).Select(t => t.ConnectionId).FirstOrDefaultAsync();
		if (connectionId != null)
		{
			await terminalService.SetInactive(connectionId);
		}
		return Ok(Result.Success);
	}

	[HttpGet("time")]
	public ActionResult<ServerTimeDto> GetServerTime()
	{
		// Uses local server time, the same clock that sets the cooking and completion timestamps
		// in UpdateKDSItemState.
		return Ok(new ServerTimeDto { ServerTime = DateTime.Now });
	}
}
