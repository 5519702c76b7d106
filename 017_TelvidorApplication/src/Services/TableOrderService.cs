/*
 * Builds the table-status data for a hall floor plan by joining halls, tables, open orders, waiter
 * names and layout elements. GetTableOrder serves one table through EF queries
 * (TryGetTableActiveOrders over FilterActiveTableOrder). GetTableOrders and GetTablesOrders fetch
 * the open orders for many tables in one raw SQL round trip through Dapper on the context's
 * connection, then resolve each table in memory. Every path uses the same steps: collect the
 * table's orders, add TableQueryOrder.Default when none are open, prefer a merged order, and sum
 * totals over all of them. GetTableOrders then attaches layout positions that match the terminal's
 * screen size.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Dapper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// Keeps no state of its own beyond the injected context and accessor, so every call reads
    /// current data from the database.
    /// </summary>
    public class TableOrderService : ITableOrderService
    {
        /// <summary>
        /// Serves both the EF LINQ queries and, through GetDbConnection, the Dapper query, so both
        /// kinds of query use the same connection.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Read only in SetHallLayoutElementPositions, for the terminal-id header and for the
        /// scheme and host that prefix image contents.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;

        public TableOrderService(
            TelviDorDbContext dbContext,
            IHttpContextAccessor httpContextAccessor)
        {
            _dbContext = dbContext;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Projects the table row and then overlays the chosen order's fields. Example: a plain
        /// order with Total 100 and a merged main order with Total 50 give Total 150, take the
        /// other fields from the merged order, and leave HaveOtherOrders false.
        /// </summary>
        public async Task<Contract.Models.TableOrderData> GetTableOrder(int tableId)
        {
            var table = await _dbContext.Tables.AsNoTracking()
                .Select(x => new Contract.Models.TableOrderData
                {
                    HallId = x.HallId,
                    TableModelId = x.Id,
                    TableTitle = x.Title,
                    Priority = x.Priority,
                    DafaultServiceId = x.ServiceId
                }).FirstOrDefaultAsync(x => x.TableModelId == tableId);

            // Includes orders placed on this table directly and merged orders whose JSON table
            // list names it.
            var orders = await TryGetTableActiveOrders(tableId);

            if (!orders.Any())
            {
                // The placeholder keeps First() below from throwing and gives an order-less table
                // the same field mapping as a real one.
                orders.Add(TableQueryOrder.Default(tableId));
            }

            // Sorting descending on a bool puts merged orders (true) first. OrderByDescending is
            // stable, so ties keep the order in which the query returned them.
            var order = orders.OrderByDescending(f => f.IsUnioned).First();

            // For a merged order, the main order of the merge is the one whose Id equals its own
            // UnionedMainOrderId; any other merged order is swapped for the main order whose Id it
            // names.
            if (order.IsUnioned && order.UnionedTablesIdList.Any())
            {
                // UnionedMainOrderId is only dereferenced here, after the merged and non-empty
                // list checks. First throws if the named main order is not among the loaded
                // orders.
                if (order.Id != order.UnionedMainOrderId.Value)
                {
                    order = orders.First(f => f.Id == order.UnionedMainOrderId.Value);
                }
            }

            table.CreatedAt = order.Created;
            // Sums every loaded order, not only the chosen one, so a table with several open
            // orders shows their combined amount.
            table.Total = orders.Sum(t => t.Total);
            table.HasOrder = order.Id > 0;
            table.OrderId = order.Id;
            table.OrderNumber = order.OrderNumber;
            table.WaiterName = order.WaiterName;
            table.Printed = order.ChequePrinted;
            // True only when more than one order is open and the chosen order is not merged.
            table.HaveOtherOrders = orders.Count > 1 && !order.IsUnioned;
            table.WaiterId = order.WaiterId;
            table.ServiceCost = order.ServiceItemCost;
            table.IsUnioned = order.IsUnioned;
            // The list is stored as JSON array text, so "[3,7]" becomes 3 and 7. Null or blank
            // text gives an empty sequence instead of a deserialization error.
            table.UnionedTablesIdList = !string.IsNullOrWhiteSpace(order.UnionedTablesIdList)
                ? JsonSerializer.Deserialize<IEnumerable<int>>(order.UnionedTablesIdList)
                : Enumerable.Empty<int>();
            table.Comment = order.Comment;
            table.ExternalName = order.ExternalName;
            table.ExternalOrderType = order.ExternalOrder;
            table.ExternalPaymentStatus = order.ExternalPaymentStatus;

            // The service item needs an extra query, so it is fetched only when the order is
            // flagged as having service and its Id is positive.
            if (order.HasService && order.Id > 0)
            {
                table.Service = await _dbContext.GetOrderServiceItem(order.Id);
            }

            return table;
        }

        /// <summary>
        /// Uses a fixed number of queries for halls, orders and waiters, whatever the table count.
        /// It then builds one entry per hall and per table, and runs the layout step once all
        /// entries exist.
        /// </summary>
        public async Task<IEnumerable<Contract.Models.GetTableOrder>> GetTableOrders(
            IEnumerable<int> excludeHallsIdList,
            int terminalHeight,
            int terminalWidth)
        {
            // The projection into new Hall objects keeps only active, non-deleted tables in
            // TableModels. Inactive tables never reach the result or the order query.
            var allHalls = await _dbContext.Halls
                .Where(x => !x.IsDeleted && x.IsActive)
                .WhereIf(excludeHallsIdList.Any(), x => !excludeHallsIdList.Contains(x.Id))
                .Select(h => new Hall
                {
                    Id = h.Id,
                    Title = h.Title,
                    Percent = h.Percent,
                    TableModels = h.TableModels.Where(t => !t.IsDeleted && t.IsActive).ToList()
                })
                .ToListAsync();

            var halls = new List<Contract.Models.GetTableOrder>();
            // The ids of all loaded tables are passed together, so one raw query covers every
            // hall.
            var tableIds = allHalls
                .SelectMany(h => h.TableModels.Select(t => t.Id))
                .ToList();

            var activeTableOrders = await FilterActiveTableOrdersSqlRaw(tableIds);

            // Waiter names come from a single dictionary query. The raw SQL selects no name
            // column, unlike TryGetTableActiveOrders, which uses a subquery.
            var waiterIds = activeTableOrders
                .Where(o => o.WaiterId.HasValue)
                .Select(o => o.WaiterId.Value)
                .Distinct()
                .ToList();

            var waiterQuery = _dbContext.Workers.AsNoTracking()
                .Where(w => waiterIds.Contains(w.Id));

            var waiterDict = await waiterQuery.ToDictionaryAsync(
                w => w.Id,
                w => w.Name);

            // Orders are keyed by their own TableModelId. A table that is covered only through
            // another order's merge list has no key here.
            var ordersByTable = activeTableOrders
                .GroupBy(o => o.TableModelId)
                .ToDictionary(g => g.Key, g => g.ToList());

            foreach (var hall in allHalls)
            {
                var hallAndTable = new Contract.Models.GetTableOrder
                {
                    Id = hall.Id,
                    Percent = hall.Percent,
                    HallTitle = hall.Title,
                    TableOrderDatas = new List<TableOrderData>()
                };

                foreach (var table in hall.TableModels)
                {
                    var orders = new List<TableQueryOrder>();

                    // Example: a merged order on table 5 with list [5,8] is keyed under 5. Table 8
                    // has no key, so it finds that order through this merge-list scan. The Any
                    // check skips the scan when no merged orders were loaded.
                    if (ordersByTable.ContainsKey(table.Id))
                    {
                        orders = ordersByTable[table.Id];
                    }
                    else if (activeTableOrders.Any(f => f.IsUnioned))
                    {
                        orders = activeTableOrders
                            .Where(f => f.IsUnioned && f.UnionedTablesIdListArray.Contains(table.Id))
                            .ToList();
                    }

                    if (!orders.Any())
                    {
                        orders.Add(TableQueryOrder.Default(table.Id));
                    }

                    // Same preference as in GetTableOrder, but without the swap to the main order
                    // of a merge.
                    var order = orders.OrderByDescending(f => f.IsUnioned).First();

                    // WaiterName stays empty when the order has no waiter or the waiter id is
                    // missing from the dictionary.
                    var tableDto = new TableOrderData
                    {
                        CreatedAt = order.Created,
                        HallId = hall.Id,
                        HasOrder = order.Id > 0,
                        OrderId = order.Id,
                        OrderNumber = order.OrderNumber,
                        TableModelId = table.Id,
                        TableTitle = table.Title,
                        Total = orders.Sum(o => o.Total),
                        WaiterName = order.WaiterId != null && waiterDict.TryGetValue(order.WaiterId.Value, out var name)
                            ? name
                            : string.Empty,
                        Priority = table.Priority,
                        Printed = order.ChequePrinted,
                        HaveOtherOrders = orders.Count > 1 && !order.IsUnioned,
                        ServiceCost = order.ServiceItemCost,
                        DafaultServiceId = table.ServiceId,
                        Comment = order.Comment,
                        WaiterId = order.WaiterId,
                        IsUnioned = order.IsUnioned,
                        UnionedTablesIdList = !string.IsNullOrWhiteSpace(order.UnionedTablesIdList)
                            ? JsonSerializer.Deserialize<IEnumerable<int>>(order.UnionedTablesIdList)
                            : Enumerable.Empty<int>(),
                        ExternalOrderType = order.ExternalOrder,
                        ExternalName = order.ExternalName,
                        ExternalPaymentStatus = order.ExternalPaymentStatus
                    };

                    // This service lookup runs once per table inside the loop, so it adds one
                    // query for each qualifying order.
                    if (order.HasService && order.Id > 0)
                    {
                        tableDto.Service = await _dbContext.GetOrderServiceItem(order.Id);
                    }

                    hallAndTable.TableOrderDatas.Add(tableDto);
                }

                halls.Add(hallAndTable);
            }

            // Runs last because it writes LayoutPosition onto the entries built above.
            await SetHallLayoutElementPositions(halls, terminalHeight, terminalWidth);

            return halls;
        }


        /// <summary>
        /// Returns open orders placed on any of the given tables, together with merged orders whose
        /// JSON list contains any of them. An empty id list returns an empty sequence without
        /// querying.
        /// </summary>
        private async Task<IEnumerable<TableQueryOrder>> FilterActiveTableOrdersSqlRaw(IEnumerable<int> tableIds)
        {
            if (!tableIds.Any())
            {
                return Enumerable.Empty<TableQueryOrder>();
            }

            // Each id becomes a jsonb containment test. Ids 3 and 7 give o."UnionedTablesIdList"
            // @> '[3]'::jsonb OR o."UnionedTablesIdList" @> '[7]'::jsonb.
            var containsConditions = string.Join(" OR ",
                tableIds.Select(id => $"o.\"UnionedTablesIdList\" @> '[{id}]'::jsonb"));

            // The closed, awaiting-table and merge tests follow FilterActiveTableOrder. The
            // timestamp literal is the value DateTime.MinValue maps to. The direct table match
            // uses the @tableIds parameter as an int array.
            var sql = $@"
                SELECT
                    o.""Id"",
                    o.""ChequePrinted"",
                    o.""Created"",
                    o.""TableModelId"",
                    o.""Total"",
                    o.""ServiceItemCost"",
                    o.""OrderNumber"",
                    o.""Comment"",
                    o.""WaiterId"",
                    o.""HasService"",
                    o.""IsUnioned"",
                    o.""UnionedMainOrderId"",
                    o.""UnionedTablesIdList"",
                    o.""ExternalOrder"",
                    o.""ExternalName"",
                    o.""ExternalPaymentStatus""
                FROM ""Orders"" AS o
                WHERE o.""Closed"" = TIMESTAMP '0001-01-01 00:00:00' 
                  AND o.""AwaitingEmptyTable"" = false
                  AND o.""OrderType"" = 0
                  AND (
                      (
                    o.""IsUnioned"" = TRUE AND
                    ({containsConditions})
                      )
                     OR
                      o.""TableModelId"" = ANY(@tableIds::int[])         
                  )
            ";

            // Dapper opens this connection if it is closed and closes it again after the query.
            var connection = _dbContext.Database.GetDbConnection();

            // Columns map to TableQueryOrder by name. The anonymous object supplies the tableIds
            // parameter.
            var orders = await connection.QueryAsync<TableQueryOrder>(
                sql,
                new { tableIds }
            );

            return orders;
        }

        /// <summary>
        /// Resolves orders the same way as GetTableOrders, but for ids chosen by the caller and
        /// without hall, title, priority, waiter name, service item or layout. There is one entry
        /// per input id in input order, duplicates included.
        /// </summary>
        public async Task<IEnumerable<TableOrderData>> GetTablesOrders(
            IEnumerable<int> tablesIdList)
        {
            var activeTableOrders = await FilterActiveTableOrdersSqlRaw(tablesIdList);

            var ordersByTable = activeTableOrders
                .GroupBy(o => o.TableModelId)
                .ToDictionary(g => g.Key, g => g.ToList());

            var halls = new List<TableOrderData>();

            foreach (var tableId in tablesIdList)
            {
                var orders = new List<TableQueryOrder>();

                if (ordersByTable.ContainsKey(tableId))
                {
                    orders = ordersByTable[tableId];
                }
                else if (activeTableOrders.Any(f => f.IsUnioned))
                {
                    orders = activeTableOrders
                        .Where(f => f.IsUnioned && f.UnionedTablesIdListArray.Contains(tableId))
                        .ToList();
                }

                if (!orders.Any())
                {
                    orders.Add(TableQueryOrder.Default(tableId));
                }

                var order = orders.OrderByDescending(f => f.IsUnioned).First();

                halls.Add(new TableOrderData()
                {
                    CreatedAt = order.Created,
                    HasOrder = order.Id > 0,
                    OrderId = order.Id,
                    OrderNumber = order.OrderNumber,
                    TableModelId = tableId,
                    Total = orders.Sum(o => o.Total),
                    Printed = order.ChequePrinted,
                    HaveOtherOrders = orders.Count > 1 && !order.IsUnioned,
                    ServiceCost = order.ServiceItemCost,
                    Comment = order.Comment,
                    WaiterId = order.WaiterId,
                    IsUnioned = order.IsUnioned,
                    UnionedTablesIdList = !string.IsNullOrWhiteSpace(order.UnionedTablesIdList)
                        ? JsonSerializer.Deserialize<IEnumerable<int>>(order.UnionedTablesIdList)
                        : Enumerable.Empty<int>(),
                    ExternalOrderType = order.ExternalOrder,
                    ExternalName = order.ExternalName,
                    ExternalPaymentStatus = order.ExternalPaymentStatus
                });
            }

            return halls;
        }

        /// <summary>
        /// The waiter name is a correlated subquery inside the EF projection, so the orders and
        /// their waiter names come back in one query.
        /// </summary>
        private async Task<List<TableQueryOrder>> TryGetTableActiveOrders(int tableId)
        {
            var workerQuery = _dbContext.Workers.AsNoTracking();

            var ordersQuery = FilterActiveTableOrder(tableId).Select(o => new TableQueryOrder(
                o.Id,
                o.ChequePrinted,
                o.Created,
                o.WaiterId.HasValue
                    ? workerQuery.FirstOrDefault(w => w.Id == o.WaiterId)!.Name
                    : string.Empty,
                o.TableModelId.Value,
                o.Total,
                o.ServiceItemCost,
                o.OrderNumber,
                o.Comment,
                o.WaiterId,
                o.HasService,
                o.IsUnioned,
                o.UnionedMainOrderId,
                o.UnionedTablesIdList,
                o.ExternalOrder,
                o.ExternalPaymentStatus,
                o.ExternalName));

            return await ordersQuery.ToListAsync();
        }

        /// <summary>
        /// Returns an unexecuted, composable query. Because &amp;&amp; binds tighter than ||, the
        /// second Where keeps merged orders whose list contains "[tableId]", together with orders
        /// placed directly on the table.
        /// </summary>
        public IQueryable<Order> FilterActiveTableOrder(int tableId)
        {
            return _dbContext.Orders.Where(order => order.Closed == DateTime.MinValue &&
                                                    order.OrderType == OrderType.Order &&
                                                    !order.AwaitingEmptyTable)
                .Where(order => order.IsUnioned && EF.Functions.JsonContains(
                                    order.UnionedTablesIdList, $"[{tableId}]") ||
                                order.TableModelId == tableId);
        }

        /// <summary>
        /// A layout matches only when its setting's height and width equal the terminal's exactly.
        /// hallsId is a deferred Select that EF turns into the hall filter of the query.
        /// </summary>
        private async Task SetHallLayoutElementPositions(IEnumerable<Contract.Models.GetTableOrder> halls,
            int terminalHeight,
            int terminalWidth)
        {
            var hallsId = halls.Select(t => t.Id);

            var layouts = await _dbContext.HallLayouts.Where(t => t.HallLayoutSetting.Height == terminalHeight &&
                                                                  t.HallLayoutSetting.Width == terminalWidth)
                .Where(t => t.IsActive && !t.IsDeleted)
                .Where(t => hallsId.Contains(t.HallId)).Select(t =>
                    new
                    {
                        HallId = t.HallId,
                        ExcludeTerminalsId = t.ExcludeTerminalsId,
                        Elements = t.HallLayoutElements.Select(e => new
                        {
                            Content = e.Content,
                            TableId = e.TableId,
                            Type = e.Type,
                            Rotation = e.Rotation,
                            X = e.X,
                            Y = e.Y,
                            Width = e.Width,
                            Height = e.Height,
                            ZIndex = e.ZIndex,
                            BackgroundColor = e.BackgroundColor,
                            BorderColor = e.BorderColor,
                            ForegroundColor = e.ForegroundColor,
                            CornerThickness = e.CornerThickness,
                            CornerRadius = e.CornerRadius,
                            FontSize = e.FontSize,
                        })
                    }).ToListAsync();

            // Without any matching layout, halls keep HasActiveLayout unset and tables get no
            // LayoutPosition.
            if (layouts.Count == 0)
            {
                return;
            }

            // Stays 0 when the header is missing or no terminal has that token, because
            // FirstOrDefaultAsync returns 0 for int. The exclusion lists are then tested against
            // 0.
            var terminalId = 0;
            if (_httpContextAccessor.HttpContext!.Request.Headers.TryGetValue("terminal-id", out var terminal))
            {
                terminalId = await _dbContext.Terminals
                    .Where(t => t.Token == terminal.ToString())
                    .Select(t => t.Id).FirstOrDefaultAsync();
            }

            var url = $"{_httpContextAccessor.HttpContext.Request.Scheme}://{_httpContextAccessor.HttpContext.Request.Host}";

            foreach (var hall in halls)
            {
                // If a hall has several matching layouts, the first one the unordered query
                // returned is used.
                var layout = layouts.FirstOrDefault(t => t.HallId == hall.Id);

                if (layout == null)
                {
                    continue;
                }

                // A terminal listed in the layout's exclusions gets no positions for this hall,
                // and the hall is not marked as having a layout.
                if (layout.ExcludeTerminalsId != null && layout.ExcludeTerminalsId.Contains(terminalId))
                {
                    continue;
                }

                foreach (var table in hall.TableOrderDatas)
                {
                    // Tables without an element in the layout keep LayoutPosition unset, but the
                    // hall is still marked as having a layout below.
                    var item = layout.Elements.FirstOrDefault(t => t.TableId == table.TableModelId);

                    if (item == null)
                    {
                        continue;
                    }

                    table.LayoutPosition = new ElementPosition()
                    {
                        Content = item.Content,
                        ElementType = item.Type,
                        Height = item.Height,
                        Width = item.Width,
                        Rotation = item.Rotation,
                        X = item.X,
                        Y = item.Y,
                        ZIndex = item.ZIndex,
                        CornerRadius = item.CornerRadius,
                        CornerThickness = item.CornerThickness,
                        ForegroundColor = item.ForegroundColor,
                        BorderColor = item.BorderColor,
                        BackgroundColor = item.BackgroundColor,
                        FontSize = item.FontSize,
                    };
                }

                hall.HasActiveLayout = true;

                // Every element whose type is not Table becomes a free element. Only Image
                // contents get the base URL prefix.
                hall.OtherElements = layout.Elements
                    .Where(t => t.Type != LayoutElementType.Table)
                    .Select(te => new ElementPosition()
                    {
                        Content = te.Type == LayoutElementType.Image ? url + te.Content : te.Content,
                        ElementType = te.Type,
                        Height = te.Height,
                        Width = te.Width,
                        Rotation = te.Rotation,
                        X = te.X,
                        Y = te.Y,
                        ZIndex = te.ZIndex,
                        CornerRadius = te.CornerRadius,
                        CornerThickness = te.CornerThickness,
                        ForegroundColor = te.ForegroundColor,
                        BorderColor = te.BorderColor,
                        BackgroundColor = te.BackgroundColor,
                        FontSize = te.FontSize,
                    })
                    .ToList();
            }
        }
    }
}
