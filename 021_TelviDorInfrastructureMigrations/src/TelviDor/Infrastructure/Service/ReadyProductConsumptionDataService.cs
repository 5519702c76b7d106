/*
 * Keeps ready-product warehouse remainders in step with orders. Creating an order subtracts line
 * counts from each product's warehouse row, updating adjusts by the difference from the stored
 * lines, and cancelling adds the counts back. Alongside this it builds, edits or deletes a
 * per-order outcome record of how much of each product was taken. Each consume and return method
 * gives an empty result when the warehouse table has no rows, and skips products that have no
 * warehouse row. Creation takes two calls: ConsumeReadyProductsWhenCreateOrder stages the outcome
 * in CurrentReadyProductOutcome without saving, and SaveWhenCreatedOrder then sets the order id
 * and saves it together with the changed remainders.
 */
using TelviDor.Domain.Dtos;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Services;
using TelviDor.Infrastructure.Context;
using TelviDor.Infrastructure.Exceptions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.Infrastructure.Service
{
    public class ReadyProductConsumptionDataService : IReadyProductConsumptionDataService
    {
        /// <summary>
        /// Every method here works through this one context. Warehouse rows are loaded with
        /// tracking, so remainder changes made in one method are written by whichever
        /// SaveChangesAsync runs next on the same context, including the one in
        /// SaveWhenCreatedOrder.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        /// <summary>
        /// Shared state between the two creation calls: set by ConsumeReadyProductsWhenCreateOrder
        /// before any order id exists, and read by SaveWhenCreatedOrder, which fills in the id.
        /// </summary>
        public ReadyProductOutCome CurrentReadyProductOutcome { get; set; }

        public ReadyProductConsumptionDataService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Subtracts each line's count from its product's warehouse remainder and returns one DTO
        /// per product, holding the remainder after all of that product's lines. Nothing is saved
        /// here. The consumed totals are staged in CurrentReadyProductOutcome for
        /// SaveWhenCreatedOrder.
        /// </summary>
        public async Task<IEnumerable<ReadyProductWarehouseDtos>> ConsumeReadyProductsWhenCreateOrder(IEnumerable<OrderItem> orderItems)
        {
            if (!orderItems.Any())
            {
                return Enumerable.Empty<ReadyProductWarehouseDtos>();
            };

            var isAny = await AnyReadyProductWarehouse();
            if (!isAny)
            {
                return Enumerable.Empty<ReadyProductWarehouseDtos>();
            }

            var wareHouseDtos = new Dictionary<int, ReadyProductWarehouseDtos>();
            var productIdConsumeCountDict = new Dictionary<int, decimal>();

            // The outcome is replaced on each call that gets past the early returns, even if no
            // line ends up consuming anything. SaveWhenCreatedOrder skips saving it when its item
            // list is empty.
            CurrentReadyProductOutcome = new ReadyProductOutCome
            {
                Created = DateTime.Now,
                ReadyProductOutComeItems = new List<ReadyProductOutComeItem>(),
            };

            foreach (var item in orderItems)
            {
                // Lines with a zero or negative count neither consume stock nor appear in the
                // outcome or the result.
                if (item.Count <= 0)
                {
                    continue;
                }

                var warehouse = await FindWarehouse(item.ProductId);
                if (warehouse == null)
                {
                    continue;
                }

                decimal decimalCount = item.Count;
                warehouse.Remainder -= decimalCount;

                // An active warehouse may go negative, while an inactive one throws. Example: with
                // a remainder of 5 and two lines of 3 for the same product, the first line leaves
                // 2 and the second leaves -1, which throws if the warehouse is inactive. The
                // remainder has already been lowered on the tracked entity when the exception is
                // raised.
                if (warehouse.Remainder < 0 && !warehouse.IsActive)
                {
                    var progenitorEntity = await _dbContext.Products.FindAsync(item.ProductId);
                    throw new NotEnoughReadyProductInWarehouseException(progenitorEntity.Id, progenitorEntity.ArticulId);
                }

                if (!productIdConsumeCountDict.ContainsKey(item.ProductId))
                {
                    productIdConsumeCountDict.Add(item.ProductId, 0);
                }

                // Counts are summed per product, so the two lines of 3 above become a single
                // outcome item of 6.
                productIdConsumeCountDict[item.ProductId] += decimalCount;

                var product = await _dbContext.Products.FindAsync(item.ProductId);

                // Marks only Remainder as changed, so the later save writes this one column for
                // the warehouse row.
                _dbContext.Entry(warehouse).Property(x => x.Remainder).IsModified = true;
                if (!wareHouseDtos.ContainsKey(item.ProductId))
                {
                    wareHouseDtos.Add(item.ProductId, new ReadyProductWarehouseDtos
                    {
                        ArticulId = product.ArticulId,
                        ProductId = item.ProductId,
                        Remainder = warehouse.Remainder,
                        LastUpdated = warehouse.LastUpdated,
                        Id = warehouse.Id,
                    });
                }
                else
                {
                    // A repeated product keeps its first DTO, and only its remainder is moved to
                    // the latest value.
                    wareHouseDtos[item.ProductId].Remainder = warehouse.Remainder;
                }
            }

            foreach (var item in productIdConsumeCountDict)
            {
                CurrentReadyProductOutcome.ReadyProductOutComeItems.Add(new ReadyProductOutComeItem
                {
                    ProductId = item.Key,
                    Count = item.Value,
                });
            }

            return wareHouseDtos.Select(f => f.Value);
        }

        /// <summary>
        /// Reconciles an edited order. Removed lines are returned to stock first, then new lines
        /// are consumed and changed lines are adjusted by their difference from the stored count.
        /// After that the order's outcome record is created or rewritten, and all changes are saved
        /// in one SaveChangesAsync.
        /// </summary>
        public async Task<IEnumerable<ReadyProductWarehouseDtos>> ConsumeReadyProductsWhenUpdateOrder(IEnumerable<OrderItem> orderItems,
            IEnumerable<OrderItemBase> removedOrderItems)
        {
            var isAny = await AnyReadyProductWarehouse();
            if (!isAny)
            {
                return Enumerable.Empty<ReadyProductWarehouseDtos>();
            }

            // The order id is read from the current items, or from removed items when no current
            // item carries a non-zero OrderId. Otherwise it stays 0.
            var orderId = orderItems.FirstOrDefault(x => x.OrderId != 0)?.OrderId ?? 0;

            if (orderId == 0)
            {
                var removedItem = removedOrderItems.FirstOrDefault(x => x.OrderId != 0);
                if (removedItem != null)
                {
                    orderId = removedItem.OrderId;
                }
            }

            var wareHouseDtos = new Dictionary<int, ReadyProductWarehouseDtos>();
            var newOutComeItems = new Dictionary<int, decimal>();
            var shouldUpdatedOutcomeItems = new Dictionary<int, decimal>();
            var shouldFullyRemoved = new Dictionary<int, decimal>();

            foreach (var removed in removedOrderItems)
            {
                // Removed entries with both a zero id and a zero count are skipped. Any other
                // removed entry adds its count back, without a stock check, because stock only
                // grows here.
                if (removed.Id == 0 && removed.Count == 0)
                    continue;

                var warehouse = await FindWarehouse(removed.ProductId);

                if (warehouse == null)
                {
                    continue;
                }

                var decimalCount = removed.Count;

                warehouse.Remainder += decimalCount;

                _dbContext.Entry(warehouse).Property(x => x.Remainder).IsModified = true;

                var product = await _dbContext.Products.FindAsync(removed.ProductId);
                if (!wareHouseDtos.ContainsKey(removed.ProductId))
                {
                    wareHouseDtos.Add(removed.ProductId, new ReadyProductWarehouseDtos
                    {
                        ArticulId = product.ArticulId,
                        ProductId = product.Id,
                        Remainder = warehouse.Remainder,
                        LastUpdated = warehouse.LastUpdated,
                        Id = warehouse.Id,
                    });
                }
                else
                {
                    wareHouseDtos[product.Id].Remainder = warehouse.Remainder;
                }
            }

            foreach (var item in orderItems)
            {
                if (item.Id == 0 && item.Count == 0)
                    continue;

                var warehouse = await FindWarehouse(item.ProductId);
                if (warehouse == null)
                {
                    continue;
                }

                decimal decimalCount = item.Count;

                // A zero id marks a line not yet stored, so its full count is consumed and
                // recorded as a new outcome amount.
                if (item.Id == 0)
                {
                    if (!newOutComeItems.ContainsKey(item.ProductId))
                    {
                        newOutComeItems.Add(item.ProductId, 0);
                    }

                    newOutComeItems[item.ProductId] += decimalCount;
                    warehouse.Remainder-=decimalCount;
                }
                else
                {
                   
                    // The stored line is read without tracking, so comparing it here does not
                    // attach a second instance of the order item to the context.
                    var dbEntity = await _dbContext.OrderItems.AsNoTracking().FirstOrDefaultAsync(x => x.Id == item.Id);

                    if (!shouldUpdatedOutcomeItems.ContainsKey(item.ProductId))
                    {
                        shouldUpdatedOutcomeItems.Add(item.ProductId, 0);
                    }

                    // Every stored line adds its current count to the product's updated total,
                    // even when the count is unchanged. This total later replaces the outcome
                    // item's count.
                    shouldUpdatedOutcomeItems[item.ProductId] += decimalCount;

                    // When the count is unchanged, the warehouse is left as is and no stock check
                    // runs. An increase is consumed and a decrease is given back.
                    if (dbEntity.Count == item.Count)
                    {
                        continue;
                    }

                    // Gives back the stored count and takes the new one. Example: a remainder of
                    // 10, a stored count of 4 and a new count of 6 give 10 + 4 - 6 = 8.
                    warehouse.Remainder += dbEntity.Count;
                    warehouse.Remainder -= decimalCount;
                }

                // Uses the same rule as creation: only an inactive warehouse that goes negative
                // throws.
                if (warehouse.Remainder < 0 && !warehouse.IsActive)
                {
                    throw new NotEnoughReadyProductInWarehouseException(item.ProductId, item.ArticulId);
                }

                _dbContext.Entry(warehouse).Property(x => x.Remainder).IsModified = true;

                var product = await _dbContext.Products.FindAsync(item.ProductId);
                if (!wareHouseDtos.ContainsKey(item.ProductId))
                {
                    wareHouseDtos.Add(item.ProductId, new ReadyProductWarehouseDtos
                    {
                        ArticulId = product.ArticulId,
                        ProductId = product.Id,
                        Remainder = warehouse.Remainder,
                        LastUpdated = warehouse.LastUpdated,
                        Id = warehouse.Id,
                    });
                }
                else
                {
                    wareHouseDtos[product.Id].Remainder = warehouse.Remainder;
                }
            }

            // If the order id stayed 0, no new outcome is created. The query may still find an
            // existing record to edit.
            var outCome = await _dbContext.ReadyProductOutComes.AsNoTracking().Include(x => x.ReadyProductOutComeItems).FirstOrDefaultAsync(x => x.OrderId == orderId);

            if (outCome == null && orderId > 0)
            {
                outCome = new ReadyProductOutCome
                {
                    Created = DateTime.Now,
                    OrderId = orderId,
                    ReadyProductOutComeItems = newOutComeItems.Select(x => new ReadyProductOutComeItem
                    {
                        ProductId = x.Key,
                        Count = x.Value,
                    }).ToList()
                };
                _dbContext.Add(outCome);
            }
            else if (outCome != null && outCome.ReadyProductOutComeItems != null)
            {
                // Loaded without tracking, so the record is attached first. Rows whose product
                // is no longer among the updated lines are deleted.
                _dbContext.Attach(outCome);
                foreach (var item in outCome.ReadyProductOutComeItems)
                {
                    if (shouldUpdatedOutcomeItems.TryGetValue(item.ProductId, out decimal value))
                    {
                        item.Count = value;
                        _dbContext.Entry(item).Property(x => x.Count).IsModified = true;
                    }
                    else
                    {
                        _dbContext.Remove(item);
                    }
                }

                foreach (var item in newOutComeItems)
                {
                    // A new amount is merged into an existing row only when the product also has
                    // stored lines. Example: a stored total of 4 set above plus a new line of 2
                    // gives a row count of 6.
                    var row = outCome.ReadyProductOutComeItems.FirstOrDefault(x => x.ProductId == item.Key && shouldUpdatedOutcomeItems.ContainsKey(x.ProductId));
                    if (row != null)
                    {
                        row.Count += item.Value;
                    }
                    else
                    {
                        // The row is added to the collection of the attached record, so change
                        // detection during the save inserts it as a new child.
                        outCome.ReadyProductOutComeItems.Add(new ReadyProductOutComeItem
                        {
                            ProductId = item.Key,
                            Count = item.Value,
                        });
                    }
                }
            }

            await _dbContext.SaveChangesAsync();

            return wareHouseDtos.Select(f => f.Value);
        }

        /// <summary>
        /// Returns every line's count to stock without a stock check and deletes the order's
        /// outcome record, then saves. All lines are assumed to belong to one order, whose id is
        /// taken from the first line.
        /// </summary>
        public async Task<IEnumerable<ReadyProductWarehouseDtos>> ReturnReadyProductsWhenCancelOrder(IEnumerable<OrderItem> orderItems)
        {
            if (!orderItems.Any())
            {
                return Enumerable.Empty<ReadyProductWarehouseDtos>();
            };

            var isAny = await AnyReadyProductWarehouse();
            if (!isAny)
            {
                return Enumerable.Empty<ReadyProductWarehouseDtos>();
            }

            var wareHouseDtos = new Dictionary<int, ReadyProductWarehouseDtos>();
            var productsToAddDict = new Dictionary<int, decimal>();

            // Safe from a null result because the empty case returned above.
            var orderId = orderItems.FirstOrDefault().OrderId;
            
            foreach (var item in orderItems)
            {
                var warehouse = await FindWarehouse(item.ProductId);
                if (warehouse == null)
                {
                    continue;
                }

                var decimalCount = item.Count;
                warehouse.Remainder += decimalCount;

                _dbContext.Entry(warehouse).Property(x => x.Remainder).IsModified = true;

                var product = await _dbContext.Products.FindAsync(item.ProductId);
                if (!wareHouseDtos.ContainsKey(item.ProductId))
                {
                    wareHouseDtos.Add(item.ProductId, new ReadyProductWarehouseDtos
                    {
                        ArticulId = product.ArticulId,
                        ProductId = product.Id,
                        Remainder = warehouse.Remainder,
                        LastUpdated = warehouse.LastUpdated,
                        Id = warehouse.Id,
                    });
                }
                else
                {
                    wareHouseDtos[product.Id].Remainder = warehouse.Remainder;
                }
            }

            // Unlike the update methods, this query is tracked, so the found record can be removed
            // directly.
            var outCome = await _dbContext.ReadyProductOutComes.FirstOrDefaultAsync(x => x.OrderId == orderId);
            if (outCome != null)
            {
                _dbContext.ReadyProductOutComes.Remove(outCome);
            }

            await _dbContext.SaveChangesAsync();

            return wareHouseDtos.Select(f => f.Value);
        }

        /// <summary>
        /// Reconciles an order by product totals rather than line by line. It returns the tracked
        /// warehouse entities themselves instead of DTOs. Their changed remainders are saved
        /// because the context tracks them, without marking the property.
        /// </summary>
        public async Task<IEnumerable<ReadyProductWarehouse>> ConsumeReadyProductsWhenUpdateOrderComingFromCallCenter(IEnumerable<OrderItem> orderItems, IEnumerable<OrderItem> removedOrderItems, int orderId)
        {
            var isAny = await AnyReadyProductWarehouse();
            if (!isAny)
            {
                return Enumerable.Empty<ReadyProductWarehouse>();
            }

            var wareHouses = new HashSet<ReadyProductWarehouse>();
            var newOutComeItems = new Dictionary<int, decimal>();
            var shouldUpdatedOutcomeItems = new Dictionary<int, decimal>();
            var shouldFullyRemoved = new Dictionary<int, decimal>();

            var grouped = orderItems.GroupBy(x => x.ProductId);
            // Loads the order's stored lines once, without tracking. Their per-product sums are
            // the amounts currently consumed by the order.
            var allOrderItems = await _dbContext.OrderItems.AsNoTracking().Where(x => x.OrderId == orderId).ToListAsync();

            foreach (var by in grouped)
            {
                var item = by.FirstOrDefault();

                // All current lines of a product are summed, so the product is handled once with
                // its total.
                var newCount = by.Sum(x => x.Count);

                var orderItemsByProductWithoutNewItems = allOrderItems
                    .Where(x => x.ProductId == item.ProductId);

                var totalUsedCount = orderItemsByProductWithoutNewItems.Sum(z => z.Count);

                // A product with stored lines goes to the updated totals and a product without
                // them goes to the new amounts. A product never lands in both.
                if (totalUsedCount > 0)
                {
                    if (!shouldUpdatedOutcomeItems.ContainsKey(item.ProductId))
                    {
                        shouldUpdatedOutcomeItems.Add(item.ProductId, 0);
                    }

                    shouldUpdatedOutcomeItems[item.ProductId] += newCount;
                }

                if (totalUsedCount == 0)
                {
                    if (!newOutComeItems.ContainsKey(item.ProductId))
                    {
                        newOutComeItems.Add(item.ProductId, 0);
                    }

                    newOutComeItems[item.ProductId] += newCount;
                }

                // The set holds warehouse instances by reference, so an already loaded warehouse
                // is found by product id and reused rather than fetched again.
                var warehouse = wareHouses.FirstOrDefault(x => x.ProductId == item.ProductId);

                if (warehouse == null)
                {
                    warehouse = await FindWarehouse(item.ProductId);
                    if (warehouse == null)
                    {
                        continue;
                    }

                    wareHouses.Add(warehouse);
                }

                // Gives back the stored total and takes the new total. Example: a stored total of
                // 3, a new total of 5 and a remainder of 10 give 8.
                warehouse.Remainder += totalUsedCount;
                warehouse.Remainder -= newCount;
            }

            var grouped1 = removedOrderItems.GroupBy(x => x.ProductId);
            foreach (var gr in grouped1)
            {
                var item = gr.FirstOrDefault();
                // A removed product whose warehouse is already in the set from the loop above is
                // skipped here. Only other removed products get their summed counts added back.
                var warehouse = wareHouses.FirstOrDefault(x => x.ProductId == item.ProductId);
                if (warehouse == null)
                {
                    warehouse = await FindWarehouse(item.ProductId);
                    if (warehouse == null)
                    {
                        continue;
                    }

                    wareHouses.Add(warehouse);

                    var itemLeftSum = await _dbContext.OrderItems.AsNoTracking()
                        .Where(x => x.OrderId == orderId && x.ProductId == item.ProductId)
                        .SumAsync(z => z.Count);

                    var newCount = gr.Sum(x => x.Count);

                    shouldFullyRemoved.Add(item.ProductId, newCount);
                    warehouse.Remainder += newCount;

                }
            }

            // Checked only after every adjustment is made. Unlike the other methods, any negative
            // remainder throws, whether the warehouse is active or not. The first product found is
            // the one reported.
            var outOfStocks = wareHouses.Where(x => x.Remainder < 0).Select(x => x.ProductId);
            if (outOfStocks.Any())
            {
                var id = outOfStocks.FirstOrDefault();
                var progenitornEntity = await _dbContext.Products.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id);
                throw new NotEnoughReadyProductInWarehouseException(progenitornEntity.Id, progenitornEntity.ArticulId);
            }

            // Handles the outcome as in ConsumeReadyProductsWhenUpdateOrder, except that new
            // amounts are always appended as new rows. Since a product is either updated or new,
            // no merge is needed.
            var outCome = await _dbContext.ReadyProductOutComes.AsNoTracking().Include(x => x.ReadyProductOutComeItems).FirstOrDefaultAsync(x => x.OrderId == orderId);

            if (outCome == null && orderId > 0)
            {
                outCome = new ReadyProductOutCome
                {
                    Created = DateTime.Now,
                    OrderId = orderId,
                    ReadyProductOutComeItems = newOutComeItems.Select(x => new ReadyProductOutComeItem
                    {
                        ProductId = x.Key,
                        Count = x.Value,
                    }).ToList()
                };
                _dbContext.Add(outCome);
            }
            else if (outCome != null && outCome.ReadyProductOutComeItems != null)
            {
                _dbContext.Attach(outCome);
                foreach (var item in outCome.ReadyProductOutComeItems)
                {
                    if (shouldUpdatedOutcomeItems.TryGetValue(item.ProductId, out decimal value))
                    {
                        item.Count = value;
                        _dbContext.Entry(item).Property(x => x.Count).IsModified = true;
                    }
                    else
                    {
                        _dbContext.Remove(item);
                    }
                }

                foreach (var item in newOutComeItems)
                {
                    outCome.ReadyProductOutComeItems.Add(new ReadyProductOutComeItem
                    {
                        ProductId = item.Key,
                        Count = item.Value,
                    });
                }
            }

            await _dbContext.SaveChangesAsync();

            return wareHouses;
        }

        /// <summary>
        /// Returns the first tracked warehouse row for the product, or null. Callers skip products
        /// that have none.
        /// </summary>
        private async Task<ReadyProductWarehouse> FindWarehouse(int productId)
        {
            return await _dbContext.ReadyProductWarehouses.FirstOrDefaultAsync(x => x.ProductId == productId);
        }

        /// <summary>
        /// Checks whether the warehouse table has any rows. When it is empty, the consume and
        /// return methods leave stock and outcomes untouched and return an empty result.
        /// </summary>
        private async Task<bool> AnyReadyProductWarehouse()
        {
            return await _dbContext.ReadyProductWarehouses.AnyAsync();
        }

        /// <summary>
        /// Second half of creation. It must run after ConsumeReadyProductsWhenCreateOrder on the
        /// same instance, once the order id is known. Its save also writes the remainders changed
        /// by that earlier call.
        /// </summary>
        public async Task SaveWhenCreatedOrder(int orderId)
        {
            if (CurrentReadyProductOutcome == null)
            {
                return;
            }

            // Nothing is saved when no line consumed anything. In that case any remainder changes
            // still tracked by the context are also left unsaved by this method.
            if (!CurrentReadyProductOutcome.ReadyProductOutComeItems.Any())
            {
                return;
            }

            CurrentReadyProductOutcome.OrderId = orderId;

            _dbContext.Add(CurrentReadyProductOutcome);

            await _dbContext.SaveChangesAsync();
        }
    }
}
