/*
 * Serves the hall plan for the hostess screens. The endpoint first loads the active, undeleted
 * halls with their active tables. It then loads the active layouts of those halls in a second
 * query, optionally filtered by exact width and height. The two results are joined in memory.
 * After the join, image paths become absolute URLs of the request host, and each layout gets the
 * ids of hall tables that none of its elements use. The injected context is only read, and every
 * query runs with AsNoTracking.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// API для экранов хостес: раскладки столов с server-картинками.
    /// Все относительные пути картинок разворачиваются в абсолютные ссылки хоста
    /// запроса, чтобы клиент мог грузить их прямо по URL.
    /// </summary>
    public class HostessController : BaseController
    {
        /// <summary>
        /// Request-scoped context from dependency injection; this controller only reads from it.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        public HostessController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Раскладки всех активных залов. width/height — габариты зоны отображения
        /// клиента: если заданы оба, отдаются только раскладки с точно такими
        /// габаритами. Параметры опциональны: без них отдаются все активные
        /// раскладки зала.
        /// </summary>
        [HttpGet("hall-plan")]
        public async Task<IEnumerable<HostessHallDto>> GetHallPlan(
            [FromQuery(Name = "w")] double? width = null,
            [FromQuery(Name = "h")] double? height = null)
        {
            // Halls are sorted by Priority, then Title, and their tables are filtered and sorted
            // the same way inside this one projection. Layouts are left empty here and filled in
            // the loop below.
            var halls = await _dbContext.Halls
                .AsNoTracking()
                .Where(h => !h.IsDeleted && h.IsActive)
                .OrderBy(h => h.Priority)
                .ThenBy(h => h.Title)
                .Select(h => new HostessHallDto
                {
                    Id = h.Id,
                    Title = h.Title,
                    Priority = h.Priority,
                    Tables = h.TableModels
                        .Where(t => !t.IsDeleted && t.IsActive)
                        .OrderBy(t => t.Priority)
                        .ThenBy(t => t.Title)
                        .Select(t => new HostessTableDto
                        {
                            Id = t.Id,
                            Title = t.Title,
                            Priority = t.Priority
                        })
                        .ToList()
                })
                .ToListAsync();
            // Ids of the halls that passed the filter. Contains becomes an IN condition, so
            // layouts of inactive or deleted halls are never loaded. If no hall qualifies, the
            // list is empty and no layouts come back.
            var hallIds = halls.Select(h => h.Id).ToList();

            var layoutQuery = _dbContext.HallLayouts
                .AsNoTracking()
                .Where(l => l.IsActive && !l.IsDeleted && hallIds.Contains(l.HallId));
            // The size filter applies only when both w and h are given; ?w=1920 alone is ignored
            // and returns layouts of every size.
            if (width.HasValue && height.HasValue)
            {
                layoutQuery = layoutQuery.Where(l =>
                    l.HallLayoutSetting.Width == width.Value &&
                    l.HallLayoutSetting.Height == height.Value);
            }

            // HallId is carried beside each DTO so the layouts can be grouped per hall in memory.
            // Elements are ordered by ZIndex ascending.
            var layouts = await layoutQuery
                .Select(l => new
                {
                    l.HallId,
                    Layout = new HostessHallLayoutDto
                    {
                        Id = l.Id,
                        Comment = l.Comment,
                        Width = l.HallLayoutSetting.Width,
                        Height = l.HallLayoutSetting.Height,
                        Elements = l.HallLayoutElements
                            // Элемент привязан к столу, которого больше нет или
                            // который неактивен, — в раскладку не отдаём.
                            .Where(e => e.TableId == null ||
                                        (!e.Table.IsDeleted && e.Table.IsActive))
                            .OrderBy(e => e.ZIndex)
                            .Select(e => new HostessLayoutElementDto
                            {
                                Id = e.Id,
                                Type = e.Type,
                                Style = e.Style,
                                TableId = e.TableId,
                                TableTitle = e.TableId == null ? null : e.Table.Title,
                                Seats = e.Seats,
                                Content = e.Content,
                                X = e.X,
                                Y = e.Y,
                                Width = e.Width,
                                Height = e.Height,
                                Rotation = e.Rotation,
                                ZIndex = e.ZIndex,
                                FontSize = e.FontSize,
                                CornerRadius = e.CornerRadius,
                                BorderThickness = e.CornerThickness,
                                BackgroundColor = e.BackgroundColor,
                                ForegroundColor = e.ForegroundColor,
                                BorderColor = e.BorderColor
                            })
                            .ToList()
                    }
                })
                .ToListAsync();

            // Абсолютные ссылки на картинки: клиент грузит их по URL,
            // относительный путь ему бессмыслен.
            var baseUrl = $"{Request.Scheme}://{Request.Host}";
            foreach (var hall in halls)
            {
                // Linear scan of all loaded layouts for each hall. Each layout has a hall from the
                // list, because of the id filter above.
                hall.Layouts = layouts.Where(l => l.HallId == hall.Id).Select(l => l.Layout).ToList();
                foreach (var layout in hall.Layouts)
                {
                    // Only Image elements with non-blank Content are rewritten. Every other
                    // element type keeps its Content as stored.
                    foreach (var element in layout.Elements.Where(e =>
                                 e.Type == LayoutElementType.Image && !string.IsNullOrWhiteSpace(e.Content)))
                    {
                        element.Content = baseUrl + element.Content;
                    }

                    // Столы зала без привязки в раскладке.
                    var placed = layout.Elements.Where(e => e.TableId != null)
                                       .Select(e => e.TableId!.Value).ToHashSet();
                    // Only elements that survived the table filter count as placed. For example,
                    // with hall tables 1, 2 and 3 and elements linked to 2, the result is [1, 3].
                    // Elements linked to tables of another hall do not change this list.
                    layout.UnplacedTableIds = hall.Tables
                                                  .Where(t => !placed.Contains(t.Id))
                                                  .Select(t => t.Id)
                                                  .ToList();
                }
            }

            // Every qualifying hall is returned, including one with no layout of the requested
            // size; its Layouts is then an empty list.
            return halls;
        }
    }
}
