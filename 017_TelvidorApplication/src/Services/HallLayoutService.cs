/*
 * Manages hall layouts through the EF Core context: listing, creating, editing comments,
 * soft-deleting, activating and duplicating them, plus editing the elements placed on a layout and
 * the single row of global status colours. GetHallLayoutDetail builds the editor view of a layout
 * and appends default elements for active tables that have none yet. UpdateHallLayoutDetail takes
 * that element set back: it updates elements by id, inserts unknown ones and removes listed ids,
 * and hands image bytes and stale image paths to the image service. Activating a layout
 * deactivates the other active layouts of the same hall and size. Each write method saves with a
 * single SaveChangesAsync at its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Infrastructure.Context;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Common.Services;

namespace Telvidor.Application.Services
{
    public class HallLayoutService : IHallLayoutService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Saves uploaded image bytes and returns a stored location, which becomes an element's
        /// Content; also deletes stored images by that same Content value.
        /// </summary>
        private readonly IHallLayoutImageService _hallLayoutImageService;

        public HallLayoutService(TelviDorDbContext dbContext, IHttpContextAccessor httpContextAccessor, IHallLayoutImageService hallLayoutImageService)
        {
            _dbContext = dbContext;
            _httpContextAccessor = httpContextAccessor;
            _hallLayoutImageService = hallLayoutImageService;
        }

        /// <summary>
        /// The whole filter and projection run in the query, so only the DTO columns are read;
        /// layouts of soft-deleted halls are hidden as well as soft-deleted layouts.
        /// </summary>
        public async Task<IEnumerable<GetHallLayoutDto>> GetAll()
        {
            return await _dbContext.HallLayouts
                .Where(t => !t.Hall.IsDeleted && !t.IsDeleted)
                .OrderBy(t => t.Hall.Title)
                .Select(t => new GetHallLayoutDto(
                    t.Id,
                    t.HallId,
                    t.Hall.Title,
                    t.Comment,
                    t.CreatedAt,
                    t.LastUpdatedAt,
                    t.HallLayoutSetting.Height,
                    t.HallLayoutSetting.Width,
                    t.IsActive,
                    t.ExcludeTerminalsId
                ))
                .ToListAsync();
        }

        /// <summary>
        /// A new layout always starts inactive at 600 by 600, so it cannot displace an active
        /// layout until UpdateActiveStatus is called; the hall id is taken from the DTO without a
        /// check here.
        /// </summary>
        public async Task<Result> Create(CreateOrUpdateHallLayoutDto dto)
        {
            var layout = new HallLayout
            {
                Comment = dto.Comment,
                HallId = dto.HallId,
                CreatedAt = DateTime.Now,
                LastUpdatedAt = DateTime.Now,
                HallLayoutSetting = new HallLayoutSetting
                {
                    Height = 600,
                    Width = 600
                },
                IsActive = false
            };
            _dbContext.HallLayouts.Add(layout);
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Only the comment is editable here; size, elements and activity have their own methods.
        /// Soft-deleted layouts are still found by id.
        /// </summary>
        public async Task<Result> Update(int id, CreateOrUpdateHallLayoutDto createOrUpdateHallLayoutDto)
        {
            var layout = await _dbContext.HallLayouts.FirstOrDefaultAsync(t => t.Id == id);
            if (layout == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }
            layout.Comment = createOrUpdateHallLayoutDto.Comment;
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Soft delete: the row, its setting, its elements and their image files all remain, and
        /// repeating the call on the same id succeeds again.
        /// </summary>
        public async Task<Result> Delete(int id)
        {
            var layout = await _dbContext.HallLayouts.FirstOrDefaultAsync(t => t.Id == id);
            if (layout == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }
            layout.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        public async Task<GetHallLayoutDetailDto> GetHallLayoutDetail(int id)
        {
            // Built from the current request's scheme and host (with port), so this method needs a
            // live HttpContext; image paths are stored relative and made absolute with this
            // prefix.
            var baseUrl = $"{_httpContextAccessor.HttpContext.Request.Scheme}://{_httpContextAccessor.HttpContext.Request.Host}";

            var data = await _dbContext.HallLayouts
                .Select(t => new GetHallLayoutDetailDto
                {
                    Id = t.Id,
                    HallId = t.HallId,
                    Hall = t.Hall.Title,
                    Width = t.HallLayoutSetting.Width,
                    Height = t.HallLayoutSetting.Height,
                    Elements = t.HallLayoutElements.Where(t=> !t.TableId.HasValue || (!t.Table.IsDeleted && t.Table.IsActive))
                    .Select(e => new GetLayoutElementDto
                    {
                        Id = e.Id,
                        BackgroundColor = e.BackgroundColor,
                        BorderColor = e.BorderColor,
                        CornerRadius = e.CornerRadius,
                        CornerThickness = e.CornerThickness,
                        ForegroundColor = e.ForegroundColor,
                        Content = !string.IsNullOrWhiteSpace(e.Content) && e.Type == LayoutElementType.Image ? baseUrl + e.Content : e.Content,
                        HallLayoutId = e.HallLayoutId,
                        Height = e.Height,
                        Rotation = e.Rotation,
                        Type = e.Type,
                        Width = e.Width,
                        X = e.X,
                        Y = e.Y,
                        ZIndex = e.ZIndex,
                        TableId = e.TableId,
                        FontSize = e.FontSize
                    }).ToList()
                }).FirstOrDefaultAsync(t => t.Id == id);

            if (data == null)
            {
                return null;
            }

            // Active, non-deleted tables of the layout's hall, used to fill in tables the layout
            // has not placed yet.
            var tables = await this._dbContext.Tables.Where(t => !t.IsDeleted && t.IsActive && t.HallId == data.HallId).ToListAsync();

            foreach (var table in tables)
            {
                // Example: hall tables 1, 2 and 3, with an element only for table 2, yields
                // placeholders for tables 1 and 3. A placeholder has Id 0 and default position and
                // size, so saving it through UpdateHallLayoutDetail inserts a new row.
                if (!data.Elements.Any(t => t.TableId == table.Id))
                {
                    data.Elements.Add(new GetLayoutElementDto
                    {
                        TableId = table.Id,
                        Type = LayoutElementType.TableType,
                        Content = table.Title,
                        CornerRadius = 3,
                        CornerThickness = 5,
                        FontSize = 18
                    });
                }
            }

            return data;
        }

        public async Task<Result> UpdateHallLayoutDetail(int id, UpdateHallLayoutDetailDto updateHallLayoutDetailDto)
        {
            // The setting is included because its height and width are written below.
            var layout = await _dbContext.HallLayouts
                .Include(t => t.HallLayoutSetting)
                .FirstOrDefaultAsync(t => t.Id == id);

            if (layout == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            // All elements of this layout are loaded and tracked once; both the update loop and
            // the delete loop match ids only against this list.
            var elements = await _dbContext.HallLayoutElements.Where(t => t.HallLayoutId == id).ToListAsync();

            layout.ExcludeTerminalsId = updateHallLayoutDetailDto.ExcludedTerminalIds;
            layout.HallLayoutSetting.Height = updateHallLayoutDetailDto.Height;
            layout.HallLayoutSetting.Width = updateHallLayoutDetailDto.Width;
            foreach (var elementDto in updateHallLayoutDetailDto.Elements)
            {
                // An id missing from this layout, including 0 or another layout's element id,
                // yields a new element that is inserted under this layout.
                var element = elements.FirstOrDefault(t => t.Id == elementDto.Id);
                if (element == null)
                    element = new HallLayoutElement();

                element.TableId = elementDto.TableId;
                element.X = elementDto.X;
                element.Y = elementDto.Y;
                element.Height = elementDto.Height;
                element.Width = elementDto.Width;
                element.Rotation = elementDto.Rotation;
                element.ZIndex = elementDto.ZIndex;
                element.FontSize = elementDto.FontSize;
                element.Type = elementDto.Type;
                element.BackgroundColor = elementDto.BackgroundColor;
                element.ForegroundColor = elementDto.ForegroundColor;
                element.BorderColor = elementDto.BorderColor;
                element.CornerThickness = elementDto.CornerThickness;
                element.CornerRadius = elementDto.CornerRadius;
                element.HallLayoutId = id;
                // Image contents are never overwritten from the DTO; an image element gets its
                // Content only from a freshly saved file, and an existing image keeps its stored
                // path.
                if (element.Type != LayoutElementType.Image)
                    element.Content = elementDto.Content;
                // Existing elements are already tracked, so their changed fields are written on
                // SaveChanges without an explicit Update.
                if (element.Id == 0)
                {
                    _dbContext.HallLayoutElements.Add(element);
                }
                // Runs only for new elements: Id is still 0 here because nothing has been saved
                // yet, so editing an existing image element never stores a new file.
                if (elementDto.Type == LayoutElementType.Image && elementDto.Image != null && element.Id == 0)
                {
                    var (fileLocation, fileName) = _hallLayoutImageService.SaveImage(elementDto.Image.ImageBytes, elementDto.Image.Extension);
                    element.Content = fileLocation;
                }
            }

            // Ids not found among this layout's elements are ignored without a failure.
            foreach (var elementId in updateHallLayoutDetailDto.DeletedElementsId)
            {
                var element = elements.FirstOrDefault(t => t.Id == elementId);
                if (element != null)
                {
                    _dbContext.HallLayoutElements.Remove(element);
                    // The file is kept while any other element row still has the same Content,
                    // such as a copy made by CreateHallLayoutDuplicate, which copies image paths
                    // rather than files.
                    if (element.Type == LayoutElementType.Image
                        && !await _dbContext.HallLayoutElements.AnyAsync(t => t.Id != element.Id && t.Content == element.Content))
                    {
                        this._hallLayoutImageService.DeleteImages(new[] { element.Content });
                    }
                }
            }
            // All element inserts, updates and removals and the setting change are written
            // together here.
            await this._dbContext.SaveChangesAsync();
            return Result.Success;
        }

        public async Task<Result> UpdateActiveStatus(int id, UpdateLayoutStatusDto updateLayoutStatusDto)
        {
            // The setting is included because its height and width select which other layouts to
            // deactivate.
            var layout = await _dbContext.HallLayouts
                .Include(t => t.HallLayoutSetting)
                .FirstOrDefaultAsync(t => t.Id == id);
            if (layout == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }
            // Example: activating layout 5 of hall 2 at 600 by 600 deactivates active layouts 3
            // and 7 of hall 2 at 600 by 600, while layout 8 at 800 by 600 stays active.
            // Deactivation touches only this layout.
            if (updateLayoutStatusDto.IsActive)
            {
                var acitveHallLayouts = await GetAcitveHallLayoutsWithCurrentResolution(
                    layout.HallLayoutSetting.Height, layout.HallLayoutSetting.Width,
                    layout.HallId, layout.Id);
                foreach (var acitveHallLayout in acitveHallLayouts)
                {
                    acitveHallLayout.IsActive = false;
                }
            }
            layout.IsActive = updateLayoutStatusDto.IsActive;
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// meId excludes the layout being activated; the default 0 matches no saved row. Width and
        /// height are compared as exact doubles.
        /// </summary>
        private async Task<IEnumerable<HallLayout>> GetAcitveHallLayoutsWithCurrentResolution(double h, double w, int hallId, int meId = 0)
        {
            return await _dbContext.HallLayouts
                .Where(t => !t.IsDeleted && t.IsActive)
                .Where(t => t.HallId == hallId && t.HallLayoutSetting.Width == w && t.HallLayoutSetting.Height == h)
                .Where(t => t.Id != meId)
                .ToListAsync();
        }

        /// <summary>
        /// Requires an existing settings row: with none, the first assignment throws
        /// NullReferenceException. The first row is taken without ordering.
        /// </summary>
        public async Task<Result<GetHallLayoutGlobalSettingDto>> UpdateGlobalSetting(UpdateLayoutGlobalSettingDto dto)
        {
            var hallLayoutGlobalSetting = await _dbContext.HallLayoutGlobalSetting.FirstOrDefaultAsync();
            hallLayoutGlobalSetting.BusyBackgroundColor = dto.BusyBackgroundColor;
            hallLayoutGlobalSetting.BusyForegroundColor = dto.BusyForegroundColor;
            hallLayoutGlobalSetting.BusyBorderBrushColor = dto.BusyBorderBrushColor;
            hallLayoutGlobalSetting.EmptyBackgroundColor = dto.EmptyBackgroundColor;
            hallLayoutGlobalSetting.EmptyForegroundColor = dto.EmptyForegroundColor;
            hallLayoutGlobalSetting.EmptyBorderBrushColor = dto.EmptyBorderBrushColor;
            hallLayoutGlobalSetting.HasOrderBackgroundColor = dto.HasOrderBackgroundColor;
            hallLayoutGlobalSetting.HasOrderBorderBrushColor = dto.HasOrderBorderBrushColor;
            hallLayoutGlobalSetting.HasOrderForegroundColor = dto.HasOrderForegroundColor;
            await _dbContext.SaveChangesAsync();
            // The returned DTO is read again from the database after saving, not built from the
            // input.
            return Result<GetHallLayoutGlobalSettingDto>.CreateSuccess(await GetHallLayoutGlobalSetting());
        }

        public async Task<GetHallLayoutGlobalSettingDto> GetHallLayoutGlobalSetting()
        {
            // Projects the first settings row; the result is null when the table is empty.
            return await _dbContext.HallLayoutGlobalSetting.Select(t => new GetHallLayoutGlobalSettingDto
            {
                BusyBackgroundColor = t.BusyBackgroundColor,
                BusyForegroundColor = t.BusyForegroundColor,
                EmptyBackgroundColor = t.EmptyBackgroundColor,
                EmptyForegroundColor = t.EmptyForegroundColor,
                HasOrderForegroundColor = t.HasOrderForegroundColor,
                HasOrderBorderBrushColor = t.HasOrderBorderBrushColor,
                HasOrderBackgroundColor = t.HasOrderBackgroundColor,
                EmptyBorderBrushColor = t.EmptyBorderBrushColor,
                BusyBorderBrushColor = t.BusyBorderBrushColor
            }).FirstOrDefaultAsync();
        }

        public async Task<Result> CreateHallLayoutDuplicate(CreateHallLayoutDuplicateDto dto)
        {
            
            // Loaded without tracking, so the layout, its setting and its elements form a detached
            // graph that Add below inserts as new rows.
            var layout = await _dbContext.HallLayouts
                .AsNoTracking()
                .Include(t => t.HallLayoutSetting)
                .Include(t => t.HallLayoutElements)
                .FirstOrDefaultAsync(t => t.Id == dto.HallLayoutId);

            if (layout == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            // The copy always starts inactive, so it never competes with the source's activation;
            // hall, comment, timestamps, excluded terminals and element contents are copied as
            // they are.
            layout.IsActive = false;
            // Ids reset to 0 make the database assign new keys; fresh SyncIds keep the copy
            // distinct from its source.
            layout.Id = 0;
            layout.SyncId = Guid.NewGuid();
            layout.HallLayoutSetting.Id = 0;
            layout.HallLayoutSetting.SyncId =  Guid.NewGuid();
            layout.HallLayoutSetting.HallLayout = null;

            // Elements are reached through the layout's collection, so they are inserted with the
            // new layout; their Content, including image paths, is shared with the source
            // elements.
            foreach (var item in  layout.HallLayoutElements)
            {
                item.Id = 0;
                item.SyncId = Guid.NewGuid();
                item.HallLayout = null;
            }
            _dbContext.HallLayouts.Add(layout);
            
            await this._dbContext.SaveChangesAsync();
            return Result.Success;
        }
    }
}
