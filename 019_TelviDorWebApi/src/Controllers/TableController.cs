/*
 * Exposes HTTP endpoints for managing restaurant tables: listing, paging, creating, editing,
 * activating, soft-deleting and moving an open order from one table to another. Persistent data
 * goes through the EF Core context, while ITableOrderService reports whether a table has an open
 * or unioned order and ITableStateProvider keeps a separate busy flag per table id. Every write
 * that changes the table set saves first and then broadcasts "ReloadTables" through the SignalR
 * hub, so connected clients refresh only after the data is stored. The swap endpoint also
 * recalculates order totals for the target hall and raises table-swap notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Extenstions;
using Microsoft.EntityFrameworkCore;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.SignalR;
using TelviDor.WebApi.Services;
using Microsoft.Extensions.Logging;
using TelviDor.Shared.DTO;
using Telvidor.Application.Extensions;

namespace TelviDor.WebApi.Controllers
{
    public class TableController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly INotificationManager _notificationManager;
        /// <summary>
        /// Holds the busy flag per table; it is read here with GetState, and OpenAllTables resets
        /// it, without touching the database.
        /// </summary>
        private readonly ITableStateProvider _tableStateProvider;
        /// <summary>
        /// Answers whether a table has an active order, which order it is and whether it is
        /// unioned; deactivation, deletion and swapping all depend on it.
        /// </summary>
        private readonly Telvidor.Application.Contract.Services.ITableOrderService _tableOrderService;
        /// <summary>
        /// Used to push the parameterless "ReloadTables" message to every connected client after a
        /// change.
        /// </summary>
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<TableController> _logger;

        public TableController(TelviDorDbContext dbContext,
            INotificationManager notificationManager,
            ITableStateProvider tableStateProvider,
            Telvidor.Application.Contract.Services.ITableOrderService tableOrderService,
            IHubContext<CommonHub> hubContext,
            ILogger<TableController> logger)
        {
            _dbContext = dbContext;
            _notificationManager = notificationManager;
            _tableStateProvider = tableStateProvider;
            _tableOrderService = tableOrderService;
            _hubContext = hubContext;
            _logger = logger;
        }

        [HttpGet("all")]
        public async Task<IEnumerable<GetTableDto>> GetAllTables()
        {
            // Soft-deleted tables are filtered out, and only id, hall id and title are projected,
            // so the query never loads full entities.
            var tables = await _dbContext.Tables
                .Where(t => !t.IsDeleted)
                .Select(t => new GetTableDto(t.Id, t.HallId, t.Title))
                .ToListAsync();

            return tables;
        }

        [HttpGet]
        public async Task<PaginationObject<TableModel>> GetTables(int currentPage, int pageSize, string searchingString = null)
        {
            // Only tables not flagged as deleted are paged; DeleteTable sets that flag instead of
            // removing rows.
            var query = _dbContext.Tables.Where(t => t.IsDeleted == false);

            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike does a case-insensitive pattern match, and wrapping the text in % finds it
                // anywhere in the title, so "win" matches "Window 2".
                query = query.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }

            query = query.Include(x => x.Hall);

            var result = new PaginationObject<TableModel>();

            // The total is counted before Skip and Take so the client can compute the page count
            // from the full filtered set.
            result.ItemsCount = await query.CountAsync();

            // Ordering by hall title and then table title keeps pages stable; for example
            // currentPage 3 with pageSize 20 skips 40 rows and returns rows 41 to 60.
            result.Items = await query
                .OrderBy(t => t.Hall.Title)
                .ThenBy(t => t.Title)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();

            return result;
        }

        [HttpGet("{tableId}/active-order")]
        [HttpGet("tables-with-active-orders/{tableId}")]
        public async Task<TableModelDTO> GetTableWithActiveOrders(int tableId)
        {
            // Table id 0 returns a placeholder with OrderId 0 without querying the order service.
            if (tableId == 0)
            {
                return new TableModelDTO
                {
                    OrderId = 0,
                    TableModelId = tableId
                };
            }

            var tableOrderData = await _tableOrderService.GetTableOrder(tableId);

            // The busy flag comes from the state provider rather than from the order data, so a
            // table can be busy even with no order.
            var tableModelDto = tableOrderData.ToTableModelDto();
            tableModelDto.IsBusy = _tableStateProvider.GetState(tableId);
            return tableModelDto;
        }

        [HttpPost]
        public async Task<IActionResult> CreateTable(CreateTableDto tableDto)
        {
            //Если наименования нет - возвращаемся с ошибкой
            if (string.IsNullOrWhiteSpace(tableDto.Title))
            {
                return BadRequest();
            }

            //Если установлен флаг указания диапазона - создаем несколько столов
            //Используется для динамического создания множества столов
            if (tableDto.UseRange && tableDto.From < tableDto.To)
            {
                // The bounds are inclusive: From 1 and To 3 create three tables titled "Title 1",
                // "Title 2" and "Title 3" with priorities 1, 2 and 3. When From is not less than
                // To, the else branch creates a single table with the plain title.
                for (var i = tableDto.From; i <= tableDto.To; i++)
                {
                    // A fresh entity is built on each pass because every added row needs its own
                    // instance.
                    var table = FromDto(tableDto);
                    table.Title = $"{table.Title} {i}";
                    table.Priority = i;
                    _dbContext.Tables.Add(table);
                }
            }
            else
            {
                // All new tables are added to the context and written together by the single
                // SaveChangesAsync below.
                _dbContext.Add<TableModel>(FromDto(tableDto));
            }

            await _dbContext.SaveChangesAsync();
            
            await _hubContext.Clients.All.SendAsync("ReloadTables");

            return Ok();
        }

        private TableModel FromDto(CreateTableDto tableDto)
        {
            // New tables always start active; a ServiceId of zero or less is stored as null,
            // meaning no service.
            return new TableModel
            {
                Priority = tableDto.Priority,
                Title = tableDto.Title,
                HallId = tableDto.HallId,
                ServiceId = tableDto.ServiceId > 0 ? tableDto.ServiceId : null,
                IsActive = true,
                ChannelId = tableDto.ChannelId
            };
        }

        [HttpPut]
        public async Task<IActionResult> UpdateTable([FromBody]TableModel tableR)
        {
            //Получаем существующую сущность и обновляем данные
            var table = await _dbContext.Tables.FirstOrDefaultAsync(t => t.Id == tableR.Id);
            // An unknown id returns BadRequest with the not-found result rather than NotFound.
            if (table == null)
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.EntityNotFound));
            }

            table.Title = tableR.Title;
            table.HallId = tableR.HallId;
            table.Priority = tableR.Priority;
            table.ChannelId = tableR.ChannelId;
            // Same rule as on creation: a non-positive ServiceId clears the link. IsActive and
            // IsDeleted are not copied from the request, so they can only change through their own
            // endpoints.
            table.ServiceId = tableR.ServiceId > 0 ? tableR.ServiceId : null;
            await _dbContext.SaveChangesAsync();

            await _hubContext.Clients.All.SendAsync("ReloadTables");

            return Ok(table);
        }

        [HttpPut("{id}/active")]
        public async Task<IActionResult> UpdateActiveStatus(int id, [FromBody]UpdateTableIsActiveDto dto)
        {
            var table = await _dbContext.Tables
                .FirstOrDefaultAsync(t => t.Id == id);

            if (table == null)
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.EntityNotFound));
            }

            // Only deactivation checks for an open order; activating a table is always allowed
            // once it exists.
            if (!dto.IsActive)
            {
                var tableOrderData = await _tableOrderService.GetTableOrder(id);
                if (tableOrderData.HasOrder)
                {
                    return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.UnableDeactivateTable_TableHasActiveOrder));
                }
            }
            
            table.IsActive = dto.IsActive;
            await _dbContext.SaveChangesAsync();

            await _hubContext.Clients.All.SendAsync("ReloadTables");

            return Ok(Shared.Responses.Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteTable(int id)
        {
            // The open-order check runs before the existence check, so a table with an active
            // order is refused even before it is loaded.
            var tableOrderData = await _tableOrderService.GetTableOrder(id);

            if (tableOrderData.HasOrder)
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.UnableDeleteTable_TableHasActiveOrder));
            }

            var table = await _dbContext.Tables.FirstOrDefaultAsync(x => x.Id == id);
            if (table == null)
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.EntityNotFound));
            }

            // The row is kept and only flagged as deleted; the explicit IsModified makes sure the
            // IsDeleted column is part of the update.
            table.IsDeleted = true;
            _dbContext.Entry(table).Property(x => x.IsDeleted).IsModified = true;
            await _dbContext.SaveChangesAsync();

            await _hubContext.Clients.All.SendAsync("ReloadTables");

            return Ok(Shared.Responses.Result.Success);
        }

        [HttpPut("swap-table")]
        public async Task<IActionResult> SwapTable([FromBody]Shared.Models.SwapTableRequest swap)
        {
            var workerId = GetWorkerIdFromRequestHeader();
            // Only id, name and permissions are projected for the worker; a missing worker leaves
            // null, which the permission check below rejects.
            var worker = await _dbContext.Workers
                .Select(t => new Worker
                {
                    Id = t.Id,
                    Name = t.Name,
                    Permissions = t.Permissions,
                })
                .FirstOrDefaultAsync(t => t.Id == workerId);
            var fromTable = await _dbContext.Tables.AsNoTracking().FirstOrDefaultAsync(x => x.Id == swap.FromTableId);
            if (fromTable == null)
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.EntityNotFound));

            // The hall is included because its Percent becomes the order's service percentage
            // after the move.
            var toTable = await _dbContext.Tables.AsNoTracking().Include(x => x.Hall).FirstOrDefaultAsync(x => x.Id == swap.ToTableId);
            if (toTable == null)
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.EntityNotFound));

            // The target table must have no open order, must not be flagged busy and must not be
            // unioned; each failure returns its own error code.
            var tableOrderData = await _tableOrderService.GetTableOrder(swap.ToTableId);

            if (tableOrderData.HasOrder)
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.UnableSwapTable_TableHasActiveOrder));
            }

            if (_tableStateProvider.GetState(toTable.Id))
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.TableBussy));
            }

            if (tableOrderData.IsUnioned)
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.UnableSwapTable_TargetTableUnioned));
            }

            if (_tableStateProvider.GetState(fromTable.Id))
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.TableBussy));
            }

            // The source table must hold an open order that is not unioned, since that order is
            // what gets moved.
            var fromTableOrderData = await _tableOrderService.GetTableOrder(fromTable.Id);

            if (!fromTableOrderData.HasOrder)
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.UnableSwapTable_TargetTableDoesntHaveActiveOrder));
            }

            if (fromTableOrderData.IsUnioned)
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.UnableSwapTable_TargetTableIsUnioned));
            }

            var order = await _dbContext.Orders
                    .AsNoTracking()
                    .Include(x => x.OrderItems)
                    .Include(t => t.ServiceItem)
                    .FirstOrDefaultAsync(x => x.Id == fromTableOrderData.OrderId);

            // The worker needs the swap permission and, for an order opened by someone else, one
            // of the two wider order permissions as well.
            if (worker == null || !worker.HasPermission("Order.CanSwapTable"))
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.WorkerDoesntHavePermission));
            }

            if (!order.MyOrder(worker.Id) && !worker.HasPermission("Order.CanEditOrderOpenedNotMyself") && !worker.HasPermission("Order.CanPrintOrCancelOrCompleteSomeoneOrder"))
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.WorkerDoesntHavePermission));
            }

            // The flag is captured before it is reset further down, so the release notification
            // can still be sent after saving.
            var wasAwaiting = order.AwaitingEmptyTable;
            // Totals are recalculated only when there is no external payment or it failed; any
            // other status refuses the swap.
            if (order.ExternalPaymentStatus == Domain.Enumerations.ExternalPaymentStatus.None || order.ExternalPaymentStatus == Domain.Enumerations.ExternalPaymentStatus.Failed)
            {
                // The target hall's percent is set before CalculateTotals, so the new totals use
                // the new hall's service rate.
                order.ServicePercentage = toTable.Hall.Percent;
                var totalDto = order.CalculateTotals();

                order.TableModelId = toTable.Id;
                order.ItemTotal = totalDto.ItemTotal;
                order.TotalDiscount = totalDto.TotalDiscount;
                // The service-item lookup runs only for orders with a service; otherwise the total
                // is calculated as if the service item does not use the percentage.
                var doesOrderServiceItemUsePercent = order.HasService ? await _dbContext.DoOrderServiceItemUseServicePercent(order.Id) : false;
                order.Total = totalDto.Total.CalculateTotalIfServiceItemExist(order.ServicePercentage, totalDto.ServiceCost, doesOrderServiceItemUsePercent);
                // The order was read without tracking, so each changed column is flagged one by
                // one, and SaveChangesAsync writes only these columns.
                _dbContext.Entry(order).Property(x => x.ServicePercentage).IsModified = true;
                _dbContext.Entry(order).Property(x => x.TableModelId).IsModified = true;
                _dbContext.Entry(order).Property(x => x.ItemTotal).IsModified = true;
                _dbContext.Entry(order).Property(x => x.Total).IsModified = true;
                _dbContext.Entry(order).Property(x => x.TotalDiscount).IsModified = true;
            }
            else
            {
                return BadRequest(Shared.Responses.Result.CreateFail(Shared.Constants.OrderHasExternalPayment));
            }

            order.AwaitingEmptyTable = false;
            _dbContext.Entry(order).Property(x => x.AwaitingEmptyTable).IsModified = true;
            await _dbContext.SaveChangesAsync();

            // The caller's SignalR connection id comes from the "connection-id" header and is
            // passed along with the swap event; when the header is absent the value stays empty.
            Request.Headers.TryGetValue("connection-id", out var senderConnectionId);
            var tableSwappedEvent = new Shared.Events.TableSwappedEvent
            {
                FromTableId = swap.FromTableId,
                OrderId = order.Id,
                ToTableId = swap.ToTableId,
                ToTableName = toTable.Title,
            };

            await _notificationManager.TableSwapped(tableSwappedEvent, senderConnectionId);
            // An extra notification is sent only if the order was waiting for a free table before
            // the move, carrying its new table id.
            if (wasAwaiting)
            {
                await _notificationManager.AwaitingTableOrderReleased(new Shared.DTO.AwatingTableReleasedDto(order.Id, order.TableModelId.Value));
            }

            _logger.LogInformation("Table swapped {FromTableId}-{ToTableId} orderid={OrderId}", swap.FromTableId, swap.ToTableId, swap.OrderId);
            return Ok(Shared.Responses.Result.Success);
        }

        /// <summary>
        /// Освобождаем все имеющиеся столы
        /// </summary>
        [HttpPut("open-all-tables")]
        public async Task<IActionResult> OpenAllTables()
        {
            // Only the busy flags held by the state provider are cleared; orders and table rows
            // stay as they are.
            _tableStateProvider.ClearStates();

            await _hubContext.Clients.All.SendAsync("ReloadTables");
            return Ok();
        }
    }
}
