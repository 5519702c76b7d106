/*
 * Reads and writes the single customer-screen settings row and its media items through the EF Core
 * context. The read path creates a default settings row on the first call. It then returns that
 * row with every media record, turning each stored relative path into an absolute URL built from
 * the current request's scheme and host. The update path copies the display flags onto the first
 * settings row, upserts each incoming media item and swaps stored files through the media service
 * when an image changed. It then deletes the listed media and their files, and commits all
 * database changes in one final save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public class CustomerScreenService : ICustomerScreenService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ICustomerScreenMediaService _screenMediaService;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public CustomerScreenService(TelviDorDbContext dbContext, ICustomerScreenMediaService screenMediaService, IHttpContextAccessor httpContextAccessor)
        {
            _dbContext = dbContext;
            _screenMediaService = screenMediaService;
            _httpContextAccessor = httpContextAccessor;
        }
        public async Task<CustomerScreenSettingDto> GetCustomerScreenSetting()
        {
            // Only the first row is used. When the table is empty, a row with both display flags
            // on is inserted and saved at once, so the returned Id is the generated one.
            var screenSetting = await _dbContext.CustomerScreenSettings.FirstOrDefaultAsync();
            if (screenSetting == null)
            {
                screenSetting = new CustomerScreenSetting
                {
                    DisplayChange = true,
                    DisplayDiscount = true
                };
                _dbContext.CustomerScreenSettings.Add(screenSetting);
                await _dbContext.SaveChangesAsync();
            }

            var baseUrl = $"{_httpContextAccessor.HttpContext.Request.Scheme}://{_httpContextAccessor.HttpContext.Request.Host}";

            // All media rows are returned, active or not. A blank stored path maps to null rather
            // than to a bare base URL.
            var media = await _dbContext.CustomerScreenMedias.Select(t => new CustomerScreenMediaDto
            {
                Duration = t.Duration,
                Id = t.Id,
                MediaType = t.MediaType,
                Path = string.IsNullOrWhiteSpace(t.Path) ? null : baseUrl + t.Path,
                Priority = t.Priority,
                Hash = t.Hash,
                IsActive = t.IsActive
            }).ToListAsync();
            return new CustomerScreenSettingDto()
            {
                BackgroundPath = screenSetting.BackgroundPath,
                DisplayChange = screenSetting.DisplayChange,
                DisplayDiscount = screenSetting.DisplayDiscount,
                Id = screenSetting.Id,
                MediaList = media
            };
        }
        public async Task UpdateCustomerScreenSetting(UpdateCustomerScreenSettingDto updateCustomerScreenSettingDto)
        {
            var screenSetting = await _dbContext.CustomerScreenSettings.FirstOrDefaultAsync();

            screenSetting.DisplayChange = updateCustomerScreenSettingDto.DisplayChange;
            screenSetting.DisplayDiscount = updateCustomerScreenSettingDto.DisplayDiscount;

            foreach (var item in updateCustomerScreenSettingDto.MediaList)
            {
                // An Id that matches no row, including zero, yields a new entity that is added
                // below.
                var media = await _dbContext.CustomerScreenMedias.FirstOrDefaultAsync(f => f.Id == item.Id);
                if (media == null)
                {
                    media = new CustomerScreenMedia();
                }

                media.IsActive = item.IsActive;
                media.Duration = item.Duration;
                media.Priority = item.Priority;

                // The old file is deleted before the new one is saved. The media service returns
                // the new path and hash as a tuple.
                if (item.ImageChanged)
                {
                    _screenMediaService.DeleteImage(media.Path);
                    var file = _screenMediaService.SaveImage(item.Image, item.Format);
                    media.Path = file.Item1;
                    media.Hash = file.Item2;
                }

                // A new entity still has Id 0 here, which is how new items are told apart from
                // ones already tracked.
                if (media.Id == 0)
                {
                    _dbContext.CustomerScreenMedias.Add(media);
                }
            }

            foreach (var id in updateCustomerScreenSettingDto.RemovedMedialListId)
            {
                var removingMedia = await _dbContext.CustomerScreenMedias.FirstOrDefaultAsync(f => f.Id == id);
                _screenMediaService.DeleteImage(removingMedia.Path);
                _dbContext.CustomerScreenMedias.Remove(removingMedia);
            }
            // Edits, additions and removals are all written in this one save, after the file
            // deletions and writes have already happened.
            await _dbContext.SaveChangesAsync();
        }
    }
}
