/*
 * Converts a batch of Order entities into V2 synchronization OrderDto objects, replacing internal
 * database keys with the ArticulId, token or SyncId values that the DTOs carry. MapOrders first
 * collects every worker, product, source order, customer, address, terminal, cancel reason, table
 * and service key referenced anywhere in the batch. It then loads each kind with its own awaited
 * query into a dictionary keyed by database id. Only then does it walk the orders, building each
 * DTO with MapOrder and MapOrderItem and rewriting ids through those dictionaries. The injected
 * DbContext is the class's one field, and the queries run one after another on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Mapper.V2
{
    /// <summary>
    /// Implements ISynchronizationBuilderV2 by batching every reference lookup for a set of orders,
    /// so the query count does not grow with the number of orders.
    /// </summary>
    public class SynchronizationBuilderV2 : ISynchronizationBuilderV2
    {
        /// <summary>
        /// Source of the Workers, Products, Orders, Customers, CustomerAddresses, Terminals,
        /// CancelReasons, Tables and OrderServiceItems queries.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        public SynchronizationBuilderV2(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns one OrderDto per input order, in input order; the orders' OrderItems,
        /// RemovedOrderItems, OrderPayments (with PaymentMethod), OrderComboItems and OrderDebt
        /// must already be loaded, since they are read from memory.
        /// </summary>
        public async Task<IEnumerable<OrderDto>> MapOrders(IEnumerable<Order> orders)
        {
            // Materialized once so the many scans below reuse the same list.
            var orderList = orders.ToList();
            
            // An empty batch returns before any database query runs.
            if (!orderList.Any())
            {
                return Enumerable.Empty<OrderDto>();
            }

            // Pools worker ids from order roles and item rows, drops nulls, then deduplicates; for
            // example create 5, waiter 5, close null and item worker 7 give {5, 7}.
            var workersId = orderList
                .SelectMany(t => new[] {t.WorkerCreateId, t.WorkerCloseId, t.WaiterId, t.CourierId})
                .Concat(orderList
                    .SelectMany(t => t.OrderItems)
                    .Select(t => t.WorkerId))
                .Concat(orderList
                    .SelectMany(t => t.RemovedOrderItems)
                    .Where(t => t.WorkerId.HasValue)
                    .Select(t => t.WorkerId))
                .Where(t => t.HasValue)
                .Distinct()
                .ToArray();

            // Maps worker database id to ArticulId; workers missing from the table are simply
            // absent here.
            var workersDict = await _dbContext.Workers
                .Where(t => workersId.Contains(t.Id))
                .Select(t => new { Id = t.Id, ArticulId = t.ArticulId })
                .ToDictionaryAsync(t => t.Id, t => t.ArticulId);

            // Product ids of removed items, merged below with ordered items and then combo items
            // into one distinct set for a single Products query.
            var productsId = orderList
                .SelectMany(t => t.RemovedOrderItems)
                .Select(t => t.ProductId)
                .ToArray();

            var productsIdList = orderList
                .SelectMany(t => t.OrderItems)
                .Select(t => t.ProductId)
                .Concat(productsId)
                .Distinct()
                .ToArray();

            var productsIds = orderList
                .SelectMany(t => t.OrderItems)
                .SelectMany(t => t.OrderComboItems)
                .Select(t => t.ProductId)
                .ToArray();
            
            productsIdList = productsIdList
                .Concat(productsIds)
                .Distinct()
                .ToArray();

            // Maps product id to ArticulId; the indexers later assume every referenced product was
            // found.
            var productsDict = await _dbContext.Products
                .Where(t => productsIdList.Contains(t.Id))
                .Select(t => new { Id = t.Id, ArticulId = t.ArticulId })
                .ToDictionaryAsync(t => t.Id, t => t.ArticulId);

            // Ids of orders that items were moved from, so such items can point at the source
            // order's ArticulId.
            var fromOrdersIdList = orderList
                .SelectMany(t => t.OrderItems)
                .Where(t => t.FromOrderId.HasValue)
                .Select(t => t.FromOrderId!.Value)
                .Distinct()
                .ToArray();
            
            var fromOrdersDict = await _dbContext.Orders
                .Where(t => fromOrdersIdList.Contains(t.Id))
                .Select(t => new { Id = t.Id, ArticulId = t.ArticulId })
                .ToDictionaryAsync(t => t.Id, t => t.ArticulId);

            // Customer and address keys feed whole-entity dictionaries, since several fields of
            // each are copied into the DTO.
            var customersId = orderList
                .Where(t => t.CustomerId.HasValue)
                .Select(t => t.CustomerId!);

            var customerAddressesId = orderList
                .Where(t => t.CustomerAddressId.HasValue)
                .Select(t => t.CustomerAddressId!.Value)
                .Distinct();

            var customersDict = await _dbContext.Customers
                .Where(t => customersId.Contains(t.Id))
                .ToDictionaryAsync(t => t.Id);

            var customerAddresssDict = await _dbContext.CustomerAddresses
                .Where(t => customerAddressesId.Contains(t.Id))
                .ToDictionaryAsync(t => t.Id);
            
            // Terminal ids from orders, order items and removed items, both the creating and the
            // last updating terminal, with nulls removed.
            var terminalsId = orderList
                .SelectMany(t => new[] { t.CreatedTerminalId, t.LastUpdatedTerminalId })
                .Concat(orderList
                    .SelectMany(t => t.OrderItems)
                    .SelectMany(t => new[] { t.CreatedTerminalId, t.LastUpdatedTerminalId }))
                .Concat(orderList
                    .SelectMany(t => t.RemovedOrderItems)
                    .SelectMany(t => new[] { t.CreatedTerminalId, t.LastUpdatedTerminalId }))
                .Where(t => t.HasValue)
                .Distinct()
                .ToArray();

            // Maps terminal id to its Token, which the DTOs carry in place of the id.
            var terminalsDict = await _dbContext.Terminals
                .Where(t => terminalsId.Contains(t.Id))
                .Select(t => new { t.Token, t.Id })
                .ToDictionaryAsync(t => t.Id, t => t.Token);

            // Cancel reasons of orders and of removed items share one list so a single
            // CancelReasons query resolves both.
            var orderReasonsId = orders
                .Where(t => t.CancelReasonId.HasValue)
                .Select(t => t.CancelReasonId.Value)
                .ToList();
            
            var removedOrderItemCancelReasonsId = orderList
                .SelectMany(t => t.RemovedOrderItems)
                .Where(t => t.CancelReasonId.HasValue)
                .Select(t => t.CancelReasonId.Value)
                .ToList();

            orderReasonsId.AddRange(removedOrderItemCancelReasonsId);

            // Skips the query when no order or removed item has a cancel reason, leaving an empty
            // map.
            var reasons = orderReasonsId.Any()
                ? await _dbContext.CancelReasons
                    .Where(t => orderReasonsId.Contains(t.Id))
                    .Select(t => new { t.Id, t.SyncId })
                    .ToDictionaryAsync(t => t.Id, t => t.SyncId)
                : new Dictionary<int, Guid>();

            // The lifted comparison with 0 is false for a null TableModelId, so Value is only read
            // for positive ids.
            var tablesIdList = orderList
                .Where(t => t.TableModelId > 0)
                .Select(t => t.TableModelId!.Value);

            var tablesDict = await _dbContext.Tables
                .Where(t => tablesIdList.Contains(t.Id))
                .Select(t => new { t.SyncId, t.Id })
                .ToDictionaryAsync(t => t.Id, t => t.SyncId);

            // Service items are fetched only for orders flagged HasService.
            var ordersWithServiceIds = orderList
                .Where(o => o.HasService)
                .Select(o => o.Id)
                .ToArray();

            var services = new Dictionary<int, OrderServiceItemDto>();

            if (ordersWithServiceIds.Any())
            {
                // Projects each service item with its worker, service and tariff ArticulIds
                // resolved in the query; keying by OrderId means two service items for one order
                // make ToDictionaryAsync throw on the duplicate key.
                var servicesTask = _dbContext.OrderServiceItems
                    .Where(t => ordersWithServiceIds.Contains(t.OrderId))
                    .Select(service => new OrderServiceItemDto
                    {
                        Id = service.Id,
                        OrderId = service.OrderId,
                        CanceledAt = service.CanceledAt,
                        Cost = service.Cost,
                        CreatedAt = service.CreatedAt,
                        ElapsedTime = service.ElapsedTime,
                        IsCanceled = service.IsCanceled,
                        IsStarted = service.IsStarted,
                        MinimumDuration = service.MinimumDuration,
                        TimeLimit = service.TimeLimit,
                        ServiceId = service.Service.ArticulId,
                        SyncId = service.SyncId,
                        UseServicePercentage = service.UseServicePercentage,
                        WorkerCanceledId = service.WorkerCanceledId != null ? service.WorkerCanceled.ArticulId : (int?)null,
                        WorkerStartedId = service.WorkerStarted.ArticulId,
                        WorkerStoppedId = service.WorkerStoppedId != null ? service.WorkerStopped.ArticulId : (int?)null,
                        Intervals = service.Intervals.Select(interval => new OrderServiceItemIntervalDto
                        {
                            CompletedAt = interval.CompletedAt,
                            Cost = interval.Cost,
                            ElapsedTime = interval.ElapsedTime,
                            Id = interval.Id,
                            ModificationPrice = interval.ModificationPrice,
                            OrderServiceItemId = interval.OrderServiceItemId,
                            Price = interval.Price,
                            StartedAt = interval.StartedAt,
                            TariffId = interval.Tariff.ArticulId,
                            TariffModificationId = interval.TariffModificationId != null ? interval.TariffModification.ArticulId : (int?)null,
                            SyncId = interval.SyncId
                        })
                    }).ToDictionaryAsync(s => s.OrderId);

                // With no service orders, services stays the empty dictionary set above.
                services = await servicesTask;
            }

            var ordersDto = new List<OrderDto>();

            foreach (var orderDto in orderList)
            {
                // MapOrder builds the base DTO; the lines below overwrite its reference fields
                // with the looked-up external ids.
                var dto = orderDto.MapOrder();
                
                (workersDict).TryGetValue(orderDto.WorkerCreateId ?? 0, out var createdBy);
                (terminalsDict).TryGetValue(orderDto.CreatedTerminalId ?? 0, out var createdTerminalToken);
                (terminalsDict).TryGetValue(orderDto.LastUpdatedTerminalId ?? 0, out var updatedTerminalToken);

                // These indexers need each non-null worker id to be present in workersDict; a
                // missing worker makes the lookup throw.
                dto.WorkerCreatedId = orderDto.WorkerCreateId == null ? (int?)null : workersDict[orderDto.WorkerCreateId.Value];
                dto.WorkerClosedId = orderDto.WorkerCloseId == null ? (int?)null : workersDict[orderDto.WorkerCloseId.Value];
                dto.CourierId = orderDto.CourierId == null ? (int?)null : workersDict[orderDto.CourierId.Value];
                dto.WaiterId = orderDto.WaiterId == null ? (int?)null : workersDict[orderDto.WaiterId.Value];
                // Debt details are copied only when the order has an OrderDebt row.
                dto.DebtData = orderDto.OrderDebt == null ? null : new DebtInfoDto
                {
                    Comment = orderDto.OrderDebt!.Comment,
                    DebtAmount = orderDto.OrderDebt!.Amount,
                    DueDate = orderDto.OrderDebt!.DueDate
                };
                dto.CreatedTerminalToken = createdTerminalToken;
                dto.LastUpdatedTerminalToken = updatedTerminalToken;

                // TryGetValue leaves ServiceItem unset when a flagged order has no service row.
                if (orderDto.HasService && services.TryGetValue(orderDto.Id, out var service))
                    dto.ServiceItem = service;

                // The reasons indexer relies on the CancelReasons query having returned this id.
                if (orderDto.CancelReasonId is not null)
                {
                    var cancelReason = new CancelReasonOrderDto
                    {
                        Comment = orderDto.CancelComment,
                        SyncId = reasons[orderDto.CancelReasonId.Value],
                        ShouldWriteOffStock = orderDto.ShouldWriteOffStock
                    };

                    dto.CancelReason = cancelReason;
                }

                // Select is deferred, so these dictionary lookups run when RemovedItems is
                // enumerated, not during this loop.
                dto.RemovedItems = orderDto.RemovedOrderItems.Select(t => new RemovedOrderItemDto
                {
                    Id = t.Id,
                    Count = t.Count,
                    IsTakeAway = t.IsTakeAway,
                    OrderId = t.OrderId,
                    Price = t.Price,
                    ProductId = productsDict[t.ProductId],
                    Total = t.Total,
                    RemovedAt = t.RemovedDate,
                    WorkerId = t.WorkerId == null ? (int?)null : workersDict[t.WorkerId.Value],
                    CreatedTerminalToken = t.CreatedTerminalId == null
                        ? null
                        : terminalsDict[t.CreatedTerminalId.Value],
                    CancelReason = t.CancelReasonId == null
                        ? null
                        : new CancelReasonOrderDto
                        {
                            Comment = t.CancelComment,
                            SyncId = reasons[t.CancelReasonId.Value],
                            ShouldWriteOffStock = t.ShouldWriteOffStock
                        }
                });

                dto.OrderItems = new List<OrderItemDto>();

                foreach (var item in orderDto.OrderItems)
                {
                    // Item terminal tokens use the same key-0 fallback as the order tokens; the
                    // bool results are not used further.
                    var createdTerminalId = terminalsDict.TryGetValue(item.CreatedTerminalId ?? 0,
                        out var itemCreateTerminalToken);
                    var lastUpdatedTerminalId = terminalsDict.TryGetValue(item.LastUpdatedTerminalId ?? 0,
                        out var itemUpdatedTerminalToken);

                    var itemDto = item.MapOrderItem();

                    // Treats the WorkerId already set on itemDto as a database worker id and
                    // replaces it with that worker's ArticulId.
                    itemDto.WorkerId = itemDto.WorkerId == null ? (int?)null : workersDict[itemDto.WorkerId.Value];
                    itemDto.ProductId = productsDict[item.ProductId];
                    // A moved item points at its source order's ArticulId, looked up in
                    // fromOrdersDict.
                    itemDto.FromOrderId = item.FromOrderId == null
                        ? (int?)null
                        : fromOrdersDict[item.FromOrderId.Value];
                    itemDto.CreatedTerminalToken = itemCreateTerminalToken;
                    itemDto.LastUpdatedTerminalToken = itemUpdatedTerminalToken;

                    dto.OrderItems.Add(itemDto);

                    // ComboItems is only set when the item's combo collection is non-null, and
                    // each combo product id becomes its ArticulId.
                    if (item.OrderComboItems != null)
                    {
                        itemDto.ComboItems = item.OrderComboItems
                            .Select(t => new OrderComboItemDto
                            {
                                ProductId = productsDict[t.ProductId],
                                Qty = t.Qty
                            })
                            .ToList();
                    }
                }

                // Each payment carries its payment method's GuidId, read through the PaymentMethod
                // navigation.
                dto.OrderPayments = orderDto.OrderPayments.Select(x => new OrderPaymentDto
                {
                    Id = x.Id,
                    OrderId = x.OrderId,
                    PaymentAmount = x.PaymentAmount,
                    IsPrepay = x.IsPrepay,
                    GuidId = x.PaymentMethod.GuidId
                });

                // A customer id with no matching row leaves Customer unset.
                if (orderDto.CustomerId is not null)
                {
                    if (customersDict.TryGetValue(orderDto.CustomerId.Value, out var customer))
                    {
                        dto.Customer = new OrderCustomerDto
                        {
                            Name = customer.FIO,
                            PhoneNumber = customer.PhoneNumber
                        };
                    }
                }

                // Latitude and Longitude become null when the address has no Location.
                if (orderDto.CustomerAddressId is not null)
                {
                    if (customerAddresssDict.TryGetValue(orderDto.CustomerAddressId.Value, out var address))
                    {
                        dto.Address = new OrderAddressDto
                        {
                            Address = address.Address,
                            AddressComment = address.AddressComment,
                            Entrance = address.Entrance,
                            FlatNumber = address.FlatNumber,
                            FloorNumber = address.FloorNumber,
                            Lat = address.Location?.Latitude,
                            Long = address.Location?.Longitude
                        };
                    }
                }

                // A table id whose row was not found leaves TableSyncId unset.
                if (orderDto.TableModelId > 0)
                {
                    if (tablesDict.TryGetValue(orderDto.TableModelId.Value, out var tableSyncId))
                        dto.TableSyncId = tableSyncId;
                }

                ordersDto.Add(dto);
            }

            return ordersDto;
        }
    }
}
