/*
 * Turns order-item entities (live, removed and worker-personal) into kitchen-facing item
 * representations and DTOs, taking titles, print properties and combo flags from a dictionary of
 * product info keyed by product id. The async entry points collect the product ids of the items
 * and their modifiers, load them in one query through LoadProductsAsync, and then call the
 * synchronous mappers. Those mappers attach a comment picked from the incoming DTOs by product,
 * guest and take-away flag. Much of the mapping is deferred LINQ or an iterator, so a product
 * missing from the dictionary throws only when the result is enumerated.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
	public class OrderItemMapper : IOrderItemMapper
	{
		/// <summary>
		/// Used only by LoadProductsAsync; every other method works on dictionaries the caller
		/// passes in.
		/// </summary>
		private readonly TelviDorDbContext _dbContext;

		public OrderItemMapper(TelviDorDbContext dbContext)
		{
			_dbContext = dbContext;
		}

		public IAmOrderItem Map(OrderItem item, ProductKitchenInfo product, IDictionary<int, ProductKitchenInfo> allProducts, string comment = null)
		{
			// A null modifier collection becomes empty. The projection is lazy, so a modifier
			// whose product is missing from allProducts throws only when the modifiers are
			// enumerated.
			var modifiers = item.OrderItemModifiers != null ? item.OrderItemModifiers.Select(m => MapModifier(m, allProducts)) : Enumerable.Empty<IModifier>();

			// Live items always carry NotRemoved and use their creation time as the timestamp.
			var result = new OrderItemCustomRepresenter(item.Count,
				item.Price,
				item.ProductId,
				item.Total,
				item.IsTakeAway,
				product.Title,
				comment,
				product.PrintProperty,
				item.Created,
				item.GroupNumber,
				item.OrderId,
				item.WorkerId,
				item.OrderItemState,
				RemovedOrderItemState.NotRemoved,
				item.Id,
				item.GuestIdentity,
				modifiers,
				product.IsCombo
			);

			return result;
		}
		
		public IAmOrderItem Map(RemovedOrderItem item, ProductKitchenInfo product, IDictionary<int, ProductKitchenInfo> allProducts, string comment = null)
		{
			var modifiers = item.RemovedOrderItemModifiers != null ? item.RemovedOrderItemModifiers.Select(m => MapRemovedModifier(m, allProducts)) : Enumerable.Empty<IModifier>();

			// Unlike the live overload, this one passes RemovedDate where the live overload passes
			// Created, and keeps the item's own RemovedState.
			var result = new OrderItemCustomRepresenter(item.Count,
				item.Price,
				item.ProductId,
				item.Total,
				item.IsTakeAway,
				product.Title,
				comment,
				product.PrintProperty,
				item.RemovedDate,
				item.GroupNumber,
				item.OrderId,
				item.WorkerId,
				item.OrderItemState,
				item.RemovedState,
				item.Id,
				item.GuestIdentity,
				modifiers,
				product.IsCombo
			);

			return result;
		}

		public IAmOrderItem Map(OrderItemBase item, ProductKitchenInfo product, IDictionary<int, ProductKitchenInfo> allProducts, string comment = null)
		{
			// Dispatches on the runtime type. Any other OrderItemBase subclass throws
			// ArgumentException.
			return item switch
			{
				OrderItem orderItem => Map(orderItem, product, allProducts, comment),
				RemovedOrderItem removedOrderItem => Map(removedOrderItem, product, allProducts, comment),

				_ => throw new ArgumentException($"Unknown {nameof(OrderItemBase)} type: {item.GetType().Name}")
			};
		}

		public OrderItemContainer ToContainer(IEnumerable<OrderItem> newItems,
			IEnumerable<OrderItem> updatedItems,
			IEnumerable<RemovedOrderItem> removedItems,
			IDictionary<int, ProductKitchenInfo> products,
			IEnumerable<OrderitemDto> orderitemDtos
			)
		{
			// The DTOs are materialized once so each lambda below scans a list; null means no
			// comments at all.
			var dtosList = orderitemDtos?.ToList() ?? new List<OrderitemDto>();

			var newPosition = newItems.Select<OrderItem, IAmOrderItem>(t =>
			{
				// The indexer throws KeyNotFoundException if products lacks this id.
				var product = products[t.ProductId];

				// Takes the first DTO matching product, guest and take-away that has a non-blank
				// comment. For example, given two DTOs for product 5 and guest 1, one with comment
				// "" and one with "no onions", the result is "no onions". There is no fallback to
				// the entity's own comment here.
				var comment = dtosList.FirstOrDefault(f => f.ProductId == t.ProductId
					&& f.GuestIdentity == t.GuestIdentity
					&& f.IsTakeAway == t.IsTakeAway
					&& !string.IsNullOrWhiteSpace(f.Comment))?.Comment;

				return Map(t, product, products, comment);
			});
			var updatedPosition = updatedItems.Select<OrderItem, IAmOrderItem>(t =>
			{
				var product = products[t.ProductId];

				var comment = dtosList.FirstOrDefault(f => f.ProductId == t.ProductId
					&& f.GuestIdentity == t.GuestIdentity
					&& f.IsTakeAway == t.IsTakeAway
					&& !string.IsNullOrWhiteSpace(f.Comment))?.Comment;

				return Map(t, product, products, comment);
			});
			var removedPosition = removedItems.Select<RemovedOrderItem, IAmOrderItem>(t =>
			{
				var product = products[t.ProductId];

				var comment = dtosList.FirstOrDefault(f => f.ProductId == t.ProductId
					&& f.GuestIdentity == t.GuestIdentity
					&& f.IsTakeAway == t.IsTakeAway
					&& !string.IsNullOrWhiteSpace(f.Comment))?.Comment;

				return Map(t, product, products, comment);
			});

			var result = OrderItemContainer.Create(newPosition, updatedPosition, removedPosition);

			return result;
		}

		public async Task<OrderItemContainer> ToContainerAsync(IEnumerable<OrderItem> newItems,
			IEnumerable<OrderItem> updatedItems,
			IEnumerable<RemovedOrderItem> removedItems,
			IEnumerable<OrderitemDto> orderitemDtos = null
			)
		{
			// Null inputs become empty lists, and materializing lets both the id gathering and the
			// mapping enumerate the same items.
			var newList = newItems?.ToList() ?? new List<OrderItem>();
			var updatedList = updatedItems?.ToList() ?? new List<OrderItem>();
			var removedList = removedItems?.ToList() ?? new List<RemovedOrderItem>();

			// Each item contributes its modifier product ids followed by its own product id. With
			// no modifier collection, only the product id is added. Duplicates are removed in
			// LoadProductsAsync.
			var idList = newList.Concat(updatedList)
				.SelectMany(t => t.OrderItemModifiers?.Select(m => m.ModifierProductId).Append(t.ProductId) ?? new[] { t.ProductId })
				.Concat(removedList.SelectMany(t => t.RemovedOrderItemModifiers?.Select(m => m.ModifierProductId).Append(t.ProductId) ?? new[] { t.ProductId }));

			var products = await LoadProductsAsync(idList);

			return ToContainer(newList, updatedList, removedList, products, orderitemDtos);
		}

		public async Task<IEnumerable<IAmOrderItem>> MapOrderItemsAsync(IEnumerable<OrderItem> orderItems, IEnumerable<OrderitemDto> orderitemDtos = null)
		{
			var orderItemsList = orderItems.ToList();

			// An empty input returns at once without querying the database.
			if (!orderItemsList.Any())
				return Enumerable.Empty<IAmOrderItem>();

			var productsId = orderItemsList.Select(t => t.ProductId);
			// Items with a null modifier collection are skipped, so only present modifiers add
			// ids.
			var modifierProductsId = orderItemsList.Where(t => t.OrderItemModifiers != null).SelectMany(t => t.OrderItemModifiers).Select(t => t.ModifierProductId);

			var products = await LoadProductsAsync(productsId.Concat(modifierProductsId));

			// MapOrderItems is an iterator, so the mapping runs, and may throw, each time the
			// returned sequence is enumerated.
			return MapOrderItems(orderItemsList, products, orderitemDtos);
		}

		public async Task<Dictionary<int, ProductKitchenInfo>> LoadProductsAsync(IEnumerable<int> productsIdList)
		{
			// Deduplicates the ids before querying, and an empty id set skips the query entirely.
			// Ids with no matching product are simply absent from the returned dictionary.
			var idList = productsIdList.Distinct().ToArray();
			
			if (idList.Length == 0)
				return new Dictionary<int, ProductKitchenInfo>();
			
			return await _dbContext.Products
				.Where(t => idList.Contains(t.Id))
				
				.Select(t =>
					new ProductKitchenInfo(
						t.Id,
						t.Title,
						t.PrintProductPropertyItem,
						t.IsCombo,
						t.ProductComboItems.Select(c => new IdAndAmountDecimal(c.ComboItemId,c.Count))
						)
				).ToDictionaryAsync(t=>t.Id);
		}

		public IEnumerable<IAmOrderItem> MapOrderItems(IEnumerable<OrderItem> orderItems,
			IDictionary<int, ProductKitchenInfo> products,
			IEnumerable<OrderitemDto> orderitemDtos = null
			)
		{
			var dtosList = orderitemDtos?.ToList() ?? new List<OrderitemDto>();

			foreach (var item in orderItems)
			{
				// Checked per item as the iterator advances, so earlier items may already have
				// been yielded before this throws.
				if (!products.TryGetValue(item.ProductId, out var product))
				{
					throw new KeyNotFoundException($"Не удалось найти product id {item.ProductId} при маппинге OrderItem");
				}

				// Unlike ToContainer, the first DTO matching product, guest and take-away wins
				// even if its comment is blank. Only a null comment falls back to item.Comment.
				// For example, a matching DTO with comment "" yields "", while one with null
				// yields the entity's comment.
				var comment = dtosList.FirstOrDefault(f => f.ProductId == item.ProductId
					&& f.GuestIdentity == item.GuestIdentity
					&& f.IsTakeAway == item.IsTakeAway
					)?.Comment ?? item.Comment;

				yield return Map(item, product, products, comment);
			}
		}

		public async Task<OrderItemContainer> ToWorkerPersonalContainerAsync(IEnumerable<WorkerPersonalOrderItem> newItems)
		{
			// Only the item product ids are loaded, because personal items are mapped without
			// modifiers.
			var itemsList = newItems.ToList();
			var products = await LoadProductsAsync(itemsList.Select(t => t.ProductId));

			return OrderItemContainer.Create(
				itemsList.Select<WorkerPersonalOrderItem, IAmOrderItem>(x =>
				{
					if (!products.TryGetValue(x.ProductId, out var product))
					{
						throw new KeyNotFoundException($"Не удалось найти product id {x.ProductId} при маппинге WorkerPersonalOrderItem");
					}

					// Personal items are fixed as not take-away, with no comment, guest identity
					// -1 and no modifiers. The order id comes from WorkerPersonalOrderId.
					return new OrderItemCustomRepresenter(x.Count,
						x.Price,
						x.ProductId,
						x.Total,
						false,
						product.Title,
						null,
						product.PrintProperty,
						x.Created,
						x.GroupNumber,
						x.WorkerPersonalOrderId,
						x.WorkerId,
						x.OrderItemState,
						RemovedOrderItemState.NotRemoved,
						x.Id,
						-1,
						Enumerable.Empty<IModifier>(),
						product.IsCombo
					);
				}), null);
		}

		public IEnumerable<KDSOrderItemDto> ToKitchenPositions(IEnumerable<IAmOrderItem> orderItems)
		{
			// A null input gives an empty sequence; otherwise the result is a materialized list,
			// so each DTO is built once.
			if (orderItems == null)
				return Enumerable.Empty<KDSOrderItemDto>();

			return orderItems.Select(item =>
			{
				var dto = new KDSOrderItemDto
				{
					Count = item.Count,
					Created = item.Created,
					OrderId = item.OrderId,
					OrderItemId = item.OrderItemId,
					ProductId = item.ProductId,
					ProductTitle = item.ProductTitle,
					State = item.OrderItemState,
					GroupNumber = item.GroupNumber,
					Comment = item.Comment,
					RemovedState = item.RemovedState
				};

				// Null item modifiers stay null on the DTO rather than becoming an empty list.
				dto.Modifiers = item.Modifiers?.Select(m =>
					new KDSModifierOrderItemDto(m.ProductModifierId, m.Name, m.Amount, m.HideIfDefault)
				).ToList();

				return dto;
			}).ToList();
		}

		public IOrderKitchenData ToKitchenData(IOrderUpdateResponse orderUpdateResponse, DateTime dateTime, string comment)
		{
			// The container decides which items go to the kitchen; the list is materialized before
			// being handed to OrderKitchenData.
			var eitems = orderUpdateResponse.OrderItemContainer.BuildItemsForKitchen().ToList();

			return new OrderKitchenData(dateTime,
				comment,
				orderUpdateResponse.OrderNumber,
				orderUpdateResponse.WorkerCreatedName,
				orderUpdateResponse.WorkerUpdatedName,
				orderUpdateResponse.TableTitle,
				orderUpdateResponse.HallTitle,
				orderUpdateResponse.TableModelId,
				orderUpdateResponse.OrderType,
				eitems);
		}

		/// <summary>
		/// Resolves the modifier's display name from the product dictionary. A missing id throws
		/// ArgumentException rather than KeyNotFoundException.
		/// </summary>
		private static IModifier MapModifier(OrderItemModifier modifier, IDictionary<int, ProductKitchenInfo> products)
		{
			if (!products.TryGetValue(modifier.ModifierProductId, out var product))
				throw new ArgumentException($"Modifier with id {modifier.ModifierProductId} not found");

			return new ModifierKitchenData(modifier.ModifierProductId, product.Title, modifier.Amount, modifier.HideOnPrint, modifier.HideAmount);
		}

		/// <summary>
		/// Same lookup and result shape as MapModifier, applied to modifiers of removed items.
		/// </summary>
		private static IModifier MapRemovedModifier(RemovedOrderItemModifier modifier, IDictionary<int, ProductKitchenInfo> products)
		{
			if (!products.TryGetValue(modifier.ModifierProductId, out var product))
				throw new ArgumentException($"Modifier with id {modifier.ModifierProductId} not found");

			return new ModifierKitchenData(modifier.ModifierProductId, product.Title, modifier.Amount, modifier.HideOnPrint, modifier.HideAmount);
		}
	}
}
