/*
 * Turns a kiosk order's lines into OrderItem entities, checking quantities and modifier choices
 * against the kiosk menu. Build fetches the menu only when some line points at a menu item, taking
 * it from the store or awaiting a provider refresh. GetLocalProducts then runs one database query
 * that maps menu sync GUIDs to local product rows. Each line becomes either a plain item, or
 * through BuildMenuItem an item carrying addon modifiers or one item per combo group. The first
 * failed check returns a failed Result and drops every item built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Services.Kiosk
{
    public class KioskOrderItemBuilder : IKioskOrderItemBuilder
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly KioskMenuStore _kioskMenuStore;
        private readonly KioskMenuProvider _kioskMenuProvider;

        public KioskOrderItemBuilder(TelviDorDbContext dbContext, KioskMenuStore kioskMenuStore,
            KioskMenuProvider kioskMenuProvider)
        {
            _dbContext = dbContext;
            _kioskMenuStore = kioskMenuStore;
            _kioskMenuProvider = kioskMenuProvider;
        }

        public async Task<Result<List<OrderItem>>> Build(IEnumerable<KioskOrderItemDto> items)
        {
            // A null sequence is treated as empty, so it fails with the "no items" message instead
            // of throwing.
            var itemList = items?.ToList() ?? new List<KioskOrderItemDto>();
            if (itemList.Count == 0)
            {
                return Result<List<OrderItem>>.CreateFail("Order has no items");
            }

            var menuItems = new Dictionary<string, KioskMenuProductSyncDto>();
            // When no line names a menu item, menuItems stays empty and GetLocalProducts returns
            // without querying the database.
            if (itemList.Any(t => !string.IsNullOrWhiteSpace(t.MenuItemId)))
            {
                var menu = _kioskMenuStore.Menu ?? await _kioskMenuProvider.RefreshAsync();
                // Products without a GuidId are dropped, and for a repeated GuidId the first
                // product is kept, so ToDictionary never sees duplicate keys.
                menuItems = (menu?.Products ?? new List<KioskMenuProductSyncDto>())
                    .Where(t => !string.IsNullOrWhiteSpace(t.GuidId))
                    .GroupBy(t => t.GuidId)
                    .ToDictionary(t => t.Key, t => t.First());
            }

            // All local products the order may need are loaded once, before the loop, and passed
            // down to BuildMenuItem and BuildAddons.
            var localProducts = await GetLocalProducts(itemList, menuItems);

            var orderItems = new List<OrderItem>();
            foreach (var item in itemList)
            {
                // The quantity check runs before any menu lookup, so a zero or negative quantity
                // on any line fails the whole order.
                if (item.Quantity <= 0)
                {
                    return Result<List<OrderItem>>.CreateFail(
                        $"Product {item.ProductId} quantity {item.Quantity} must be positive");
                }

                // A line with no menu item keeps the product id and price sent in the DTO and may
                // not carry modifiers.
                if (string.IsNullOrWhiteSpace(item.MenuItemId))
                {
                    if (item.Modifiers?.Any() == true)
                    {
                        return Result<List<OrderItem>>.CreateFail(
                            $"Product {item.ProductId} has modifiers without menu item");
                    }

                    orderItems.Add(CreateOrderItem(item.ProductId, item.Price, item.Quantity));
                    continue;
                }

                // A menu item id missing from the current menu is still accepted when the line has
                // no modifiers, and it falls back to the DTO's product id and price.
                if (!menuItems.TryGetValue(item.MenuItemId, out var menuItem) && item.Modifiers?.Any() != true)
                {
                    orderItems.Add(CreateOrderItem(item.ProductId, item.Price, item.Quantity));
                    continue;
                }

                // This failure is reached only when the menu item is unknown and modifiers were
                // sent; otherwise the lookup also fills menuItem for the call below.
                if (!menuItems.TryGetValue(item.MenuItemId, out menuItem))
                {
                    return Result<List<OrderItem>>.CreateFail($"Menu item {item.MenuItemId} not found");
                }

                // A list comes back because a combo menu item expands into several order items.
                var builtItems = BuildMenuItem(item, menuItem, localProducts);
                if (!builtItems.IsSuccess)
                {
                    return builtItems;
                }

                orderItems.AddRange(builtItems.Value);
            }

            return Result<List<OrderItem>>.CreateSuccess(orderItems);
        }

        private static Result<List<OrderItem>> BuildMenuItem(KioskOrderItemDto item, KioskMenuProductSyncDto menuItem,
            IReadOnlyDictionary<Guid, LocalProduct> localProducts)
        {
            var groups = menuItem.ModifierGroups ?? new List<KioskMenuModifierGroupSyncDto>();
            // Modifiers from every group are indexed by GuidId; when the same GuidId appears in
            // two groups, the first group wins.
            var optionByMenuItemId = groups
                .SelectMany(g => (g.Modifiers ?? new List<KioskMenuModifierSyncDto>()).Select(m => new { Group = g, Modifier = m }))
                .GroupBy(t => t.Modifier.GuidId)
                .ToDictionary(t => t.Key, t => t.First());
            var selected = new List<(KioskMenuModifierGroupSyncDto Group, KioskMenuModifierSyncDto Modifier, KioskOrderItemModifierDto Selected)>();
            foreach (var selectedModifier in item.Modifiers ?? Enumerable.Empty<KioskOrderItemModifierDto>())
            {
                // Each selected modifier must, in this order, belong to the menu item, appear
                // once, have a positive quantity and have a local product, and the first failure
                // is returned.
                if (selectedModifier.MenuModifierId == null || !optionByMenuItemId.TryGetValue(selectedModifier.MenuModifierId, out var option))
                {
                    return Fail($"Modifier {selectedModifier.MenuModifierId} does not belong to menu item {menuItem.GuidId}");
                }

                // Repeats of one modifier must be expressed through its Quantity, not by sending
                // it twice.
                if (selected.Any(t => t.Modifier.GuidId == selectedModifier.MenuModifierId))
                {
                    return Fail($"Modifier {selectedModifier.MenuModifierId} selected twice");
                }

                if (selectedModifier.Quantity <= 0)
                {
                    return Fail($"Modifier {selectedModifier.MenuModifierId} quantity {selectedModifier.Quantity} must be positive");
                }

                if (!localProducts.ContainsKey(option.Modifier.ProductSyncId))
                {
                    return Fail($"Modifier {selectedModifier.MenuModifierId} product not found");
                }

                selected.Add((option.Group, option.Modifier, selectedModifier));
            }

            // Addon ranges are validated before the combo rules, so an addon range error is
            // reported even on a combo item.
            var addons = BuildAddons(groups, selected, localProducts);
            if (!addons.IsSuccess)
            {
                return Fail(addons.Message);
            }

            var comboGroups = groups
                .Where(g => g.Type == KioskModifierGroupType.Combo)
                .ToList();
            if (comboGroups.Count == 0)
            {
                // Without combo groups the menu item maps to a single order item for its own
                // product, priced at the DTO price.
                if (!localProducts.TryGetValue(menuItem.SyncId, out var product))
                {
                    return Fail($"Menu item {menuItem.GuidId} product not found");
                }

                var orderItem = CreateOrderItem(product.Id, item.Price, item.Quantity);
                AttachAddons(orderItem, addons.Value);
                return Result<List<OrderItem>>.CreateSuccess(new List<OrderItem> { orderItem });
            }

            // Addons are allowed with at most one combo group, and they are then attached to that
            // group's item.
            if (addons.Value.Count > 0 && comboGroups.Count > 1)
            {
                return Fail($"Combo menu item {menuItem.GuidId} does not support addon modifiers");
            }

            var orderItems = new List<OrderItem>();
            foreach (var group in comboGroups)
            {
                var groupModifiers = selected
                    .Where(t => ReferenceEquals(t.Group, group))
                    .ToList();
                // Each combo group needs exactly one choice; for example, two drinks chosen from a
                // drink group fail with a count of 2.
                if (groupModifiers.Count != 1)
                {
                    return Fail(
                        $"Menu item {menuItem.GuidId} requires exactly one modifier from group {group.GuidId}, but {groupModifiers.Count} selected");
                }

                var option = groupModifiers[0];
                var productId = localProducts[option.Modifier.ProductSyncId].Id;
                // Only the first combo item carries the line's base price. For example, a price of
                // 10 with choices priced 0 and 1.5 gives items priced 10 and 1.5, each using the
                // line quantity.
                var basePrice = orderItems.Count == 0 ? item.Price : 0;
                orderItems.Add(CreateOrderItem(productId, basePrice + option.Selected.Price, item.Quantity));
            }

            // orderItems is non-empty here because there was at least one combo group and each one
            // added exactly one item.
            AttachAddons(orderItems[0], addons.Value);
            return Result<List<OrderItem>>.CreateSuccess(orderItems);
        }

        private static Result<List<OrderItemModifier>> BuildAddons(
            IEnumerable<KioskMenuModifierGroupSyncDto> groups,
            List<(KioskMenuModifierGroupSyncDto Group, KioskMenuModifierSyncDto Modifier, KioskOrderItemModifierDto Selected)> selected,
            IReadOnlyDictionary<Guid, LocalProduct> localProducts)
        {
            var result = new List<OrderItemModifier>();
            foreach (var group in groups.Where(g => g.Type == KioskModifierGroupType.Addon))
            {
                var groupModifiers = selected.Where(t => ReferenceEquals(t.Group, group)).ToList();
                foreach (var modifier in group.Modifiers ?? new List<KioskMenuModifierSyncDto>())
                {
                    var count = groupModifiers
                        .Where(t => ReferenceEquals(t.Modifier, modifier))
                        .Sum(t => t.Selected.Quantity);
                    // A modifier MaxAmount of 0 falls back to the group's MaxAmount, and 0 there
                    // means no upper limit. For example, a modifier max of 0, a group max of 3 and
                    // a count of 4 fails.
                    var max = modifier.MaxAmount > 0 ? modifier.MaxAmount : group.MaxAmount;
                    // Every modifier of the group is checked, including ones that were not chosen,
                    // so a MinAmount of 1 makes that modifier required.
                    if (count < modifier.MinAmount || (max > 0 && count > max))
                    {
                        return Result<List<OrderItemModifier>>.CreateFail(
                            $"Modifier {modifier.GuidId} quantity {count} is out of range {modifier.MinAmount}-{max}");
                    }
                }

                var groupCount = groupModifiers.Sum(t => t.Selected.Quantity);
                // Group totals add up quantities; for example, a group with MinAmount 2 and one
                // modifier chosen once fails with a total of 1.
                if (groupCount < group.MinAmount || (group.MaxAmount > 0 && groupCount > group.MaxAmount))
                {
                    return Result<List<OrderItemModifier>>.CreateFail(
                        $"Modifier group {group.GuidId} total {groupCount} is out of range {group.MinAmount}-{group.MaxAmount}");
                }

                result.AddRange(groupModifiers.Select(t =>
                {
                    // The key is present because every selected modifier passed the ContainsKey
                    // check in BuildMenuItem.
                    var product = localProducts[t.Modifier.ProductSyncId];
                    return new OrderItemModifier
                    {
                        ModifierProductId = product.Id,
                        ModifierCategoryId = product.ProductCategoryId,
                        Price = t.Selected.Price,
                        Amount = t.Selected.Quantity,
                        Total = t.Selected.Price * t.Selected.Quantity,
                        HideAmount = group.MinAmount == 1 && group.MaxAmount == 1
                    };
                }));
            }

            return Result<List<OrderItemModifier>>.CreateSuccess(result);
        }

        private static void AttachAddons(OrderItem orderItem, List<OrderItemModifier> modifiers)
        {
            // With no addons the item keeps the Total set by CreateOrderItem.
            if (modifiers.Count == 0)
            {
                return;
            }

            orderItem.OrderItemModifiers = modifiers;
            // Total is recomputed after the modifiers are assigned, so it uses the item's
            // ModifiersTotal. For example, a Price of 5 and a ModifiersTotal of 2 with a Count of
            // 3 give 21.
            orderItem.Total = (orderItem.Price + orderItem.ModifiersTotal) * orderItem.Count;
        }

        /// <summary>
        /// The line total is price times quantity, for example 2.5 × 4 = 10, stamped with local
        /// time, group number 1 and no labels.
        /// </summary>
        private static OrderItem CreateOrderItem(int productId, decimal price, decimal quantity)
        {
            return new OrderItem
            {
                ProductId = productId,
                Count = quantity,
                Price = price,
                Total = price * quantity,
                Created = DateTime.Now,
                GroupNumber = 1,
                Labels = Array.Empty<string>()
            };
        }

        /// <summary>
        /// Holds only the product columns the builder needs, projected from the Products table.
        /// </summary>
        private class LocalProduct
        {
            public int Id { get; set; }
            public Guid SyncId { get; set; }
            public int ProductCategoryId { get; set; }
        }

        private async Task<Dictionary<Guid, LocalProduct>> GetLocalProducts(IEnumerable<KioskOrderItemDto> items,
            IReadOnlyDictionary<string, KioskMenuProductSyncDto> menuItems)
        {
            // Only lines whose menu item exists contribute, and for each one every modifier
            // product is collected, not just the selected ones.
            var orderedMenuItems = items
                .Where(t => !string.IsNullOrWhiteSpace(t.MenuItemId) && menuItems.ContainsKey(t.MenuItemId))
                .Select(t => menuItems[t.MenuItemId])
                .ToList();
            var syncIds = orderedMenuItems
                .Select(t => t.SyncId)
                .Concat(orderedMenuItems.SelectMany(t => t.ModifierGroups ?? new List<KioskMenuModifierGroupSyncDto>())
                    .SelectMany(t => t.Modifiers ?? new List<KioskMenuModifierSyncDto>())
                    .Select(t => t.ProductSyncId))
                .Distinct()
                .ToList();
            // An empty id list skips the database round trip.
            if (syncIds.Count == 0)
            {
                return new Dictionary<Guid, LocalProduct>();
            }

            // Deleted products and products without a SyncId are excluded, so they later surface
            // as "product not found" failures.
            var products = await _dbContext.Products
                .Where(t => t.SyncId.HasValue && syncIds.Contains(t.SyncId.Value) && !t.IsDeleted)
                .Select(t => new LocalProduct
                {
                    Id = t.Id,
                    SyncId = t.SyncId.Value,
                    ProductCategoryId = t.ProductCategoryId
                })
                .ToListAsync();
            // Rows sharing a SyncId keep the first one, and without an OrderBy that row's order is
            // not guaranteed by the query.
            return products
                .GroupBy(t => t.SyncId)
                .ToDictionary(t => t.Key, t => t.First());
        }

        private static Result<List<OrderItem>> Fail(string message)
        {
            return Result<List<OrderItem>>.CreateFail(message);
        }
    }
}
