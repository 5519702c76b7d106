/*
 * Keeps ready-product stock in step with orders. Creating an order subtracts its line counts from
 * each product's stock row, editing one moves the difference, and cancelling one puts it all back.
 * Each case also writes, adjusts or deletes the order's outgoing record. Every public method first
 * checks that some stock row exists and returns an empty list if none does. Each one loads a
 * product's stock row at most once per call into a set through FindWarehouse, skips products with
 * no row, and ends with one SaveChangesAsync. The returned list is that set of touched stock rows.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Infrastructure.Exceptions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Extenstions
{
    public static class ReadyProductConsumptionExtenstions
    {
        /// <summary>
        /// Subtracts each positive line count of a new order from its product's stock and saves the
        /// per-product totals as a new outgoing record for order.Id. With throwException false a
        /// shortage is let through and the stock is saved below zero; with it true, the exception
        /// leaves this call's SaveChangesAsync unreached.
        /// </summary>
        public static async Task<IEnumerable<ReadyProductWarehouse>> ConsumeReadyProductsWhenCreateOrder(this TelviDorDbContext context, Order order,
            bool throwException = true)
        {
            // An order without lines, or a database with no stock rows at all, gets no outgoing
            // record.
            if (!order.OrderItems.Any())
            {
                return Enumerable.Empty<ReadyProductWarehouse>();
            }

            if (!await context.AnyReadyProductWarehouse())
            {
                return Enumerable.Empty<ReadyProductWarehouse>();
            }

            // Reusing the same stock object makes several lines for one product subtract
            // cumulatively, so the shortage check sees the running total.
            var wareHouses = new HashSet<ReadyProductWarehouse> { };
            // Summed count per product id for the outgoing record; a line whose product has no
            // stock row is skipped before it reaches this.
            Dictionary<int, decimal> productIdConsumeCountDict = new Dictionary<int, decimal>();

            var readyProductOutCome = new ReadyProductOutCome
            {
                Created = DateTime.Now,
                ReadyProductOutComeItems = new List<ReadyProductOutComeItem>()
            };
            foreach (var item in order.OrderItems)
            {
                // Lines with a zero or negative count are ignored entirely, touching neither stock
                // nor the outgoing record.
                if (item.Count > 0)
                {
                    var warehouse = wareHouses.FirstOrDefault(x => x.ProductId == item.ProductId);

                    if (warehouse == null)
                    {
                        warehouse = await context.FindWarehouse(item.ProductId);
                        if (warehouse == null)
                        {
                            continue;
                        }

                        wareHouses.Add(warehouse);
                    }

                    var decimalCount = item.Count;

                    // Example: stock 10 and two lines for the product of 6 and 5 leave 4, then -1,
                    // so the second line throws.
                    warehouse.Remainder -= decimalCount;

                    if (warehouse.Remainder < decimal.Zero)
                    {
                        // The product row only supplies the id and ArticulId carried by the
                        // exception.
                        var p = await context.Products.AsNoTracking().FirstOrDefaultAsync(x => x.Id == item.ProductId);
                        if (throwException)
                        {
                            throw new NotEnoughReadyProductInWarehouseException(p.Id, p.ArticulId);
                        }
                    }

                    if (!productIdConsumeCountDict.ContainsKey(item.ProductId))
                    {
                        productIdConsumeCountDict.Add(item.ProductId, decimal.Zero);
                    }
                    productIdConsumeCountDict[item.ProductId] += decimalCount;

                    // Flags Remainder as changed so SaveChangesAsync writes it.
                    context.Entry(warehouse).Property(x => x.Remainder).IsModified = true;
                }
            }

            readyProductOutCome.OrderId = order.Id;

            foreach (var keyVal in productIdConsumeCountDict)
            {
                readyProductOutCome.ReadyProductOutComeItems.Add(new ReadyProductOutComeItem { ProductId = keyVal.Key, Count = keyVal.Value });
            }

            // The record is added even when no line matched a stock row, in which case it has no
            // items.
            context.ReadyProductOutComes.Add(readyProductOutCome);

            await context.SaveChangesAsync();

            return wareHouses;
        }



        /// <summary>
        /// Handles an edited order: removed lines return stock, new lines (Id 0) take stock, and
        /// lines that already existed take or return the change from their stored count. Then the
        /// order's outgoing record is brought in line.
        /// </summary>
        public static async Task<IEnumerable<ReadyProductWarehouse>> ConsumeReadyProductsWhenUpdateOrder(this TelviDorDbContext context, IEnumerable<OrderItem> orderItems,
            IEnumerable<OrderItemBase> removedOrderItems, bool throwException = true)
        {
            if (!await context.AnyReadyProductWarehouse())
            {
                return Enumerable.Empty<ReadyProductWarehouse>();
            }

            // The order id comes from the first current line that has one, else from the removed
            // lines; it stays 0 when neither has one, and then no new outgoing record is created
            // below.
            var orderId = 0;

            var firstItem = orderItems.FirstOrDefault(x => x.OrderId != 0);

            if (firstItem == null)
            {
                var removed = removedOrderItems.FirstOrDefault(x => x.OrderId != 0);
                if (removed != null)
                {
                    orderId = removed.OrderId;
                }
            }
            else
            {
                orderId = firstItem.OrderId;
            }

            var wareHouses = new HashSet<ReadyProductWarehouse> { };

            // newOutComeItems sums new-line (Id 0) counts per product and
            // shouldUpdatedOutcomeItems sums the full current counts of existing lines; together
            // they give each product's total for the outgoing record.
            var newOutComeItems = new Dictionary<int, decimal>();
            var shouldUpdatedOutcomeItems = new Dictionary<int, decimal>();
            Dictionary<int, decimal> productIdConsumeCountDict = new Dictionary<int, decimal>();
            // Removed lines run first and share the stock objects with the next loop, so freed
            // stock counts before current lines are checked. Example: stock 0, a removed line of 2
            // and a new line of 2 for the same product give 2, then 0, and no throw.
            foreach (var removed in removedOrderItems)
            {
                // A removed line counts unless it is both unsaved (Id 0) and empty; its count goes
                // back to stock with no shortage check.
                if (removed.Id != 0 || removed.Count != 0)
                {
                    var warehouse = wareHouses.FirstOrDefault(x => x.ProductId == removed.ProductId);

                    if (warehouse == null)
                    {
                        warehouse = await context.FindWarehouse(removed.ProductId);
                        if (warehouse == null)
                        {
                            continue;
                        }

                        wareHouses.Add(warehouse);
                    }

                    var decimalCount = removed.Count;

                    warehouse.Remainder += decimalCount;

                    context.Entry(warehouse).Property(x => x.Remainder).IsModified = true;
                }
            }

            foreach (var item in orderItems)
            {
                if (item.Id != 0 || item.Count != 0)
                {
                    var warehouse = wareHouses.FirstOrDefault(x => x.ProductId == item.ProductId);
                    if (warehouse == null)
                    {
                        warehouse = await context.FindWarehouse(item.ProductId);
                        if (warehouse == null)
                        {
                            continue;
                        }

                        wareHouses.Add(warehouse);
                    }
                    var decimalCount = item.Count;
                    if (item.Id == 0)
                    {
                        if (!newOutComeItems.ContainsKey(item.ProductId))
                        {
                            newOutComeItems.Add(item.ProductId, decimal.Zero);
                        }
                        newOutComeItems[item.ProductId] += decimalCount;

                        warehouse.Remainder -= decimalCount;
                    }
                    else
                    {
                        // Read untracked, the stored line still holds the count before this edit,
                        // while item carries the new one.
                        var oldOrderItem = await context.OrderItems.AsNoTracking()
                            .FirstOrDefaultAsync(x => x.Id == item.Id);
                        if (!shouldUpdatedOutcomeItems.ContainsKey(item.ProductId))
                        {
                            shouldUpdatedOutcomeItems.Add(item.ProductId, decimal.Zero);
                        }
                        shouldUpdatedOutcomeItems[item.ProductId] += decimalCount;
                        // Only the change in an existing line's count moves stock here; an
                        // unchanged count skips the stock change, the negative check and marking
                        // the warehouse modified, though the count still goes into the outgoing
                        // record above. Example: old 5, new 3 gives 2 back; old 3, new 5 takes 2
                        // more.
                        if (oldOrderItem.Count == item.Count)
                        {
                            continue;
                        }

                        warehouse.Remainder += oldOrderItem.Count;
                        warehouse.Remainder -= decimalCount;

                    }

                    // Checked only for new lines and changed existing ones; the exception takes
                    // ProductId and ArticulId straight from the line.
                    if (warehouse.Remainder < decimal.Zero)
                    {
                        if (throwException)
                        {
                            throw new NotEnoughReadyProductInWarehouseException(item.ProductId, item.ArticulId);
                        }
                    }

                    context.Entry(warehouse).Property(x => x.Remainder).IsModified = true;
                }
            }

            // Read untracked with its items, so only items attached again through Entry or Remove
            // below are written.
            var readyProductOutCome = await context.ReadyProductOutComes.AsNoTracking()
                .Include(x => x.ReadyProductOutComeItems)
                .FirstOrDefaultAsync(x => x.OrderId == orderId);

            // With no record for the order yet, a new one is built from the new lines' totals.
            if (readyProductOutCome == null && orderId > 0)
            {
                readyProductOutCome = new ReadyProductOutCome
                {
                    Created = DateTime.Now,
                    OrderId = orderId,
                    ReadyProductOutComeItems = newOutComeItems.Select(x => new ReadyProductOutComeItem
                    {
                        ProductId = x.Key,
                        Count = x.Value
                    }).ToList()
                };

                context.Add(readyProductOutCome);

            }
            else if (readyProductOutCome != null && readyProductOutCome.ReadyProductOutComeItems != null)
            {
                // Each stored item takes the sum of existing and new line counts for its product
                // and is written only if that differs, touching just Count. Example: stored 5 for
                // a product, an existing line now 3 and a new line of 2 make 5, so nothing is
                // written.
                foreach (var dto in readyProductOutCome.ReadyProductOutComeItems)
                {
                    if (shouldUpdatedOutcomeItems.TryGetValue(dto.ProductId, out var shouldUpdatedCount))
                    {
                        newOutComeItems.TryGetValue(dto.ProductId, out var addedCount);
                        if (dto.Count != shouldUpdatedCount + addedCount)
                        {
                            dto.Count = shouldUpdatedCount + addedCount;
                            context.Entry(dto).Property(x => x.Count).IsModified = true;
                        }
                    }
                    else
                    {
                        // Products with no existing line left are dropped; Remove on the detached
                        // item attaches it and marks it deleted.
                        context.Remove(dto);
                    }
                }
            }

            await context.SaveChangesAsync();

            return wareHouses;
        }





        /// <summary>
        /// Puts every line's count back into stock as given, with no filter on zero counts or
        /// unsaved lines, then deletes the order's outgoing record; no shortage can be raised here.
        /// </summary>
        public static async Task<IEnumerable<ReadyProductWarehouse>> ReturnReadyProductsWhenCancelOrder(this TelviDorDbContext context, IEnumerable<OrderItem> orderItems)
        {
            if (!orderItems.Any())
            {
                return Enumerable.Empty<ReadyProductWarehouse>();
            }

            if (!await context.AnyReadyProductWarehouse())
            {
                return Enumerable.Empty<ReadyProductWarehouse>();
            }

            var wareHouses = new HashSet<ReadyProductWarehouse> { };

            var productIdConsumeCountDict = new Dictionary<int, decimal>();


            // Only the first line's order loses its outgoing record, so all lines should belong to
            // one order.
            var orderId = orderItems.FirstOrDefault().OrderId;
            foreach (var item in orderItems)
            {
                var warehouse = wareHouses.FirstOrDefault(x => x.ProductId == item.ProductId);

                if (warehouse == null)
                {
                    warehouse = await context.FindWarehouse(item.ProductId);
                    if (warehouse == null)
                    {
                        continue;
                    }

                    wareHouses.Add(warehouse);
                }

                var decimalCount = item.Count;

                warehouse.Remainder += decimalCount;

                context.Entry(warehouse).Property(x => x.Remainder).IsModified = true;
            }

            // This query tracks the record, so Remove marks it deleted for the save.
            var outcome = await context.ReadyProductOutComes
                .FirstOrDefaultAsync(x => x.OrderId == orderId);

            if (outcome != null)
            {
                context.ReadyProductOutComes.Remove(outcome);
            }

            await context.SaveChangesAsync();

            return wareHouses;
        }


        /// <summary>
        /// Recomputes stock per product from totals rather than line by line: the order's stored
        /// total for the product goes back and the new total is taken. Any shortage throws here;
        /// there is no opt-out flag.
        /// </summary>
        public static async Task<IEnumerable<ReadyProductWarehouse>> ConsumeReadyProductsWhenUpdateOrderComingFromCallCenter(this TelviDorDbContext context, IEnumerable<OrderItem> orderItems,
            IEnumerable<OrderItem> removedOrderItems, int orderId)
        {
            if (!await context.AnyReadyProductWarehouse())
            {
                return Enumerable.Empty<ReadyProductWarehouse>();
            }

            var wareHouses = new HashSet<ReadyProductWarehouse> { };

            var newOutComeItems = new Dictionary<int, decimal>();
            var shouldUpdatedOutcomeItems = new Dictionary<int, decimal>();
            var shouldFullyRemoved = new Dictionary<int, decimal>();

            // Incoming lines are grouped per product, and all stored lines of the order are read
            // once, untracked, for the old totals.
            var grouped = orderItems.GroupBy(x => x.ProductId);

            var allOrderItems = await context.OrderItems.AsNoTracking().Where(x => x.OrderId == orderId)
            .ToListAsync();

            foreach (var item in grouped)
            {
                var first = item.FirstOrDefault();
                var newCount = item.Sum(x => x.Count);

                var totalUsedCount = allOrderItems.Where(x => x.ProductId == first.ProductId).Sum(z => z.Count);

                // A product already on the order with a positive stored total goes to the update
                // list, one with a zero total to the new list; a negative stored total fits
                // neither. Both lists hold the new total. These totals are recorded before the
                // stock lookup, so products without a stock row still reach the outgoing record.
                if(totalUsedCount > 0)
                {
                    if (!shouldUpdatedOutcomeItems.ContainsKey(first.ProductId))
                    {
                        shouldUpdatedOutcomeItems.Add(first.ProductId, decimal.Zero);
                    }

                    shouldUpdatedOutcomeItems[first.ProductId] += newCount;
                }

                if(totalUsedCount == 0)
                {
                    if (!newOutComeItems.ContainsKey(first.ProductId))
                    {
                        newOutComeItems.Add(first.ProductId, decimal.Zero);
                    }

                    newOutComeItems[first.ProductId] += newCount;
                }
                

               
                var warehouse = wareHouses.FirstOrDefault(x => x.ProductId == first.ProductId);

                if (warehouse == null)
                {
                    warehouse = await context.FindWarehouse(first.ProductId);
                    if (warehouse == null)
                    {
                        continue;
                    }

                    wareHouses.Add(warehouse);
                }

                warehouse.Remainder += totalUsedCount;
                warehouse.Remainder -= newCount;
                
            }

            var forRemoval = removedOrderItems.GroupBy(x => x.ProductId);

            foreach (var gr in forRemoval)
            {
                var first = gr.FirstOrDefault();
                // A removed product is handled only when absent from the current lines, whose
                // stock the first loop already reset from the stored total. Grouping keeps
                // shouldFullyRemoved keys unique, so Add cannot collide.
                var warehouse = wareHouses.FirstOrDefault(x => x.ProductId == first.ProductId);
                if (warehouse == null)
                {

                    warehouse = await context.FindWarehouse(first.ProductId);
                    if (warehouse != null)
                    {
                        wareHouses.Add(warehouse);
                        var totalValue = await context.OrderItems.AsNoTracking().Where(x => x.OrderId == orderId && x.ProductId == first.ProductId).SumAsync(z => z.Count);

                        var sum = gr.Sum(x => x.Count);

                        shouldFullyRemoved.Add(first.ProductId, sum);

                        // The removed lines' summed count goes back to stock with no check.
                        warehouse.Remainder += sum;

                    }
                   
                }
            }

            // Checked once after every adjustment; the exception names only the first short
            // product found.
            var productIdsWithNegativeRemainder = wareHouses.Where(x => x.Remainder < decimal.Zero).Select(x => x.ProductId);

            if (productIdsWithNegativeRemainder.Any())
            {
                var first = productIdsWithNegativeRemainder.FirstOrDefault();
                var product = await context.Products.AsNoTracking().FirstOrDefaultAsync(x => x.Id == first);


                throw new NotEnoughReadyProductInWarehouseException(product.Id, product.ArticulId);
            }

            var readyProductOutCome = await context.ReadyProductOutComes.AsNoTracking()
                .Include(x => x.ReadyProductOutComeItems)
                .FirstOrDefaultAsync(x => x.OrderId == orderId);

            if (readyProductOutCome == null && orderId > 0)
            {
                readyProductOutCome = new ReadyProductOutCome
                {
                    Created = DateTime.Now,
                    OrderId = orderId,
                    ReadyProductOutComeItems = newOutComeItems.Select(x => new ReadyProductOutComeItem
                    {
                        ProductId = x.Key,
                        Count = x.Value
                    }).ToList()
                };

                context.Add(readyProductOutCome);

            }
            else if (readyProductOutCome != null && readyProductOutCome.ReadyProductOutComeItems != null)
            {
                // Products in the update list get the new total written unconditionally; every
                // other stored item, including products now counted as new, is deleted from the
                // record.
                foreach (var dto in readyProductOutCome.ReadyProductOutComeItems)
                {
                    if (shouldUpdatedOutcomeItems.TryGetValue(dto.ProductId, out var shouldUpdatedCount))
                    {
                        dto.Count = shouldUpdatedCount;
                        context.Entry(dto).Property(x => x.Count).IsModified = true;
                    }
                    else
                    {
                        context.Remove(dto);
                    }
                }
            }
            await context.SaveChangesAsync();

            return wareHouses;
        }




        /// <summary>
        /// Returns the product's stock row from a query on the set without AsNoTracking, or null
        /// when it has none.
        /// </summary>
        public static async Task<ReadyProductWarehouse> FindWarehouse(this TelviDorDbContext context, int productId)
        {
            var w = await context.ReadyProductWarehouses
                .FirstOrDefaultAsync(x => x.ProductId == productId);

            return w;
        }

        /// <summary>
        /// True when the stock table has any row; each public method uses it to do nothing on an
        /// empty table.
        /// </summary>
        public static async Task<bool> AnyReadyProductWarehouse(this TelviDorDbContext context)
        {
            var result = await context.ReadyProductWarehouses.AnyAsync();

            return result;
        }
    }
}
