/*
 * Serves hall and table data over HTTP and lets clients create, edit, activate or deactivate, and
 * soft-delete halls. Hall rows are read and written directly through the database context. Table
 * order data comes from the order service, and each table's busy flag comes from the table state
 * provider. Each successful change ends with a "ReloadTables" broadcast to all hub clients.
 * Deletion sets IsDeleted instead of removing rows, and the direct hall queries filter on that
 * flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    public class HallController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Supplies the per-table busy flag that GetHallsAndTableInner adds to each table model.
        /// </summary>
        private readonly ITableStateProvider _tableStateProvider;

        private readonly ITableOrderService _tableOrderService;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<HallController> _logger;

        public HallController(TelviDorDbContext dbContext, ITableStateProvider tableStateProvider, ITableOrderService tableOrderService, IHubContext<CommonHub> hubContext, ILogger<HallController> logger)
        {
            _dbContext = dbContext;
            _tableStateProvider = tableStateProvider;
            _tableOrderService = tableOrderService;
            _hubContext = hubContext;
            _logger = logger;
        }

        [HttpGet("all/tables")]
        public async Task<IEnumerable<HallDisplayDto>> GetHallsAndTables()
        {
            // The projection runs in the database, and deleted tables are filtered out inside each
            // non-deleted hall as well.
            var hallsData = await _dbContext.Halls
                .Where(x => !x.IsDeleted)
                .Select(h => new HallDisplayDto
                {
                    Id = h.Id,
                    Percent = h.Percent,
                    Title = h.Title,
                    Tables = h.TableModels
                        .Where(t => !t.IsDeleted)
                        .Select(t => new TableDisplayDto
                        {
                            Title = t.Title,
                            Priority = t.Priority,
                            Id = t.Id,
                            HallId = t.HallId
                        })

                }).ToListAsync();

            return hallsData;
        }

        /// <summary>
        /// Query keys are short: "hid" repeats once per excluded hall id, and "h" and "w" are the
        /// terminal size, defaulting to 0. A missing exclusion list becomes an empty list, so the
        /// order service never receives null.
        /// </summary>
        [HttpGet("halls-and-tables")]
        public async Task<IEnumerable<HallAndTableDTO>> GetHallAndTables(
            [FromQuery(Name = "hid")] IEnumerable<int> excludeHallsIdList = null,
            [FromQuery(Name = "h")] int terminalH = 0,
            [FromQuery(Name = "w")] int terminalW = 0)
        {
            var hallsData = await this.GetHallsAndTableInner(excludeHallsIdList ?? new List<int>(),terminalH,terminalW);
            return hallsData;
        }

        private async Task<IEnumerable<HallAndTableDTO>> GetHallsAndTableInner(IEnumerable<int> excludeHallsIdList = null, int terminalH = 0, int terminalW = 0)
        {
            // The order service does the hall exclusion and uses the terminal size; this method
            // only reshapes its result.
            var tableOrders = await this._tableOrderService.GetTableOrders(excludeHallsIdList, terminalH, terminalW);
            // This Select is deferred. The DTOs and the GetState calls are built when the caller
            // enumerates the result, so IsBusy reflects table state at that moment.
            var items = tableOrders.Select(f =>
            {
                var data = new HallAndTableDTO()
                {
                    Id = f.Id,
                    Percent = f.Percent,
                    Title = f.HallTitle,
                    HasActiveLayout = f.HasActiveLayout,
                    OtherLayoutElements = f.OtherElements != null ? f.OtherElements.Select(t =>t.ToLayoutPosition()): null,
                    TableModels = f.TableOrderDatas.Select(table =>
                    {
                        var model = table.ToTableModelDto();
                        model.IsBusy = this._tableStateProvider.GetState(table.TableModelId);
                        return model;

                    }),
                };
                return data;

            }).OrderBy(t=>t.Priority);
            return items;
        }


        [HttpGet("all")]
        public async Task<List<Hall>> GetAllHalls()
        {
            var hallsData = await _dbContext.Halls
                .Where(x => !x.IsDeleted)
                .ToListAsync();

            return hallsData;
        }

        [HttpGet()]
        public async Task<PaginationObject<Hall>> GetHalls(int currentPage, int pageSize,
            string searchingString = null)
        {
            // Soft-deleted halls are never counted or returned by this paged query.
            var dbQuery = _dbContext.Halls.Where(t => t.IsDeleted==false);
            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike is a case-insensitive LIKE, and the surrounding % signs match the text
                // anywhere in the title. For example, "bar" matches "Rooftop Bar".
                dbQuery = dbQuery.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }

            // The count runs on the filtered query before paging, so ItemsCount is the total
            // number of matches, not the page size.
            var result = new PaginationObject<Hall>
            {
                ItemsCount = await dbQuery.CountAsync()
            };

            // currentPage is 1-based. With currentPage 3 and pageSize 10, rows 21–30 of the
            // title-ordered list are returned. Ordering is needed so that Skip/Take pages stay
            // consistent.
            result.Items = await dbQuery.OrderBy(t => t.Title)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();

            return result;
        }

        [HttpPost()]
        public async Task<IActionResult> CreateHall([FromBody] Hall hall)
        {
            // The title is trimmed before the uniqueness check, so " Main " collides with an
            // existing "Main". Only non-deleted halls count, so a deleted hall's title can be
            // reused.
            hall.Title = hall.Title.Trim();
            var existedTitle = await _dbContext.Halls.AnyAsync(t =>
                t.Title == hall.Title && t.IsDeleted == false);
            if (existedTitle)
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint));
            }

            // New halls always start active, whatever the request body says.
            hall.IsActive = true;
            _dbContext.Add(hall);
            await _dbContext.SaveChangesAsync();
            await this._hubContext.Clients.All.SendAsync("ReloadTables");
            return Ok(Result.Success);
        }

        [HttpPut()]
        public async Task<IActionResult> UpdateHall([FromBody] Hall hall)
        {
            // This loads the tracked entity. Only Title, Percent and Priority are copied from the
            // body below; any other field sent is ignored.
            var existedHall = await _dbContext.Halls.FirstOrDefaultAsync(x => x.Id == hall.Id);
            hall.Title = hall.Title.Trim();

            // Excluding the hall's own Id lets an update keep its current title without failing
            // the uniqueness check.
            var existedTitle = await _dbContext.Halls.AnyAsync(t =>
                t.Title == hall.Title && t.IsDeleted == false && t.Id != hall.Id);
            if (existedTitle)
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint));
            }
            existedHall.Title = hall.Title;
            existedHall.Percent = hall.Percent;
            existedHall.Priority = hall.Priority;
            await _dbContext.SaveChangesAsync();
            await this._hubContext.Clients.All.SendAsync("ReloadTables");
            return Ok(Result.Success);
        }

        [HttpPut("{id}/active")]
        public async Task<IActionResult> UpdateHallActiveStatus(int id, UpdateHallActiveStatusDto dto)
        {
            var existedHall = await _dbContext.Halls.FirstOrDefaultAsync(x => x.Id == id);
            // The tables are loaded untracked, only to collect their ids for the order lookup.
            var tables = await this._dbContext.Tables.AsNoTracking()
                .Where(x => x.HallId == id).ToListAsync();
            // Only deactivation is guarded. Activating a hall needs no order check.
            if (!dto.IsActive)
            {
                var tableIds = tables.Select(t => t.Id).ToList();
                var tableOrders = await this._tableOrderService.GetTablesOrders(tableIds);
                // A single table with an active order blocks deactivation of the whole hall.
                if (tableOrders.Any(t => t.HasOrder))
                {
                    return BadRequest(Result.CreateFail(Constants.UnableDeactivateHall_SomeTableHasActiveOrder));

                }
            }

            existedHall.IsActive = dto.IsActive;
            await _dbContext.SaveChangesAsync();
            await this._hubContext.Clients.All.SendAsync("ReloadTables");
            return Ok(Result.Success);
        }


        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteHall(int id)
        {
            // The hall is loaded untracked. Marking only IsDeleted as modified makes the later
            // SaveChangesAsync write just that column.
            var existedHall = await _dbContext.Halls.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id);
            existedHall.IsDeleted = true;
            _dbContext.Entry(existedHall).Property(x => x.IsDeleted).IsModified = true;

            var allRelatedTable = await this._dbContext.Tables.AsNoTracking()
                .Where(x => x.HallId == id).ToListAsync();
            var tableIds = allRelatedTable.Select(t => t.Id).ToList();
            var tableOrders = await this._tableOrderService.GetTablesOrders(tableIds);
            // Returning here skips SaveChangesAsync, so neither the hall nor its tables are marked
            // deleted when any table has an order.
            if (tableOrders.Any(t => t.HasOrder))
            {
                return BadRequest(Result.CreateFail(Constants.UnableDeleteHall_SomeTablesHavectiveOrder));
            }

            // Every table in the hall is soft-deleted together with it, using the same
            // single-column update.
            foreach (var tableModel in allRelatedTable)
            {
                tableModel.IsDeleted = true;
                _dbContext.Entry(tableModel).Property(x => x.IsDeleted).IsModified = true;
            }

            await this._hubContext.Clients.All.SendAsync("ReloadTables");
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }
    }

    /// <summary>
    /// Request body for the active-status endpoint: true activates the hall, false deactivates it
    /// after the order check.
    /// </summary>
    public class UpdateHallActiveStatusDto
    {
        public bool IsActive { get; set; }
    }
}
