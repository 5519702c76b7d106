/*
 * Reads and writes billable services and their rate schedules through one EF Core context, and
 * maps records straight into DTOs inside the database queries. The read methods leave out services
 * flagged as deleted, apart from the single lookup by id. Create and Update let the caller adjust
 * the tracked Service through an optional callback before the one SaveChangesAsync call that
 * stores everything. Delete only sets the deleted flag, so rows stay in the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Telvidor.Application.Contract.Services;
using MapsterMapper;
using Microsoft.EntityFrameworkCore;
using Npgsql;

namespace Telvidor.Application.Services
{
    public class ServiceService : IServiceService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IMapper _mapper;

        public ServiceService(TelviDorDbContext dbContext, IMapper mapper)
        {
            _dbContext = dbContext;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns null when the service has no schedule; each slot carries its tariff's price and
        /// title through the navigation, so one query replaces separate tariff lookups.
        /// </summary>
        public Task<RateScheduleDto> GetServiceRateSchedule(int serviceId)
        {
            return _dbContext.RateSchedules.Where(t => t.ServiceId == serviceId).Select(t => new RateScheduleDto
            {
                Id = t.Id,
                MinimumDuration = t.MinimumDuration,
                TimingMode = t.TimingMode,
                TimingStep = t.TimingStep,
                RateScheduleItems = t.RateScheduleIntervals.Select(f => new RateScheduleItemDto
                {
                    Day = f.Day,
                    End = f.End,
                    RateScheduleId = f.RateScheduleId,
                    Start = f.Start,
                    TariffId = f.TariffId,
                    TariffPrice = f.Tariff.Price,
                    TariffTitle = f.Tariff.Title,
                })
            }).FirstOrDefaultAsync();
        }

        public Task<List<GetServiceDto>> GetAllServices()
        {
            return _dbContext.Services.Where(t => !t.IsDeleted).Select(t => new GetServiceDto(t.Id, t.Title, t.Icps, t.BarCode, t.PackageCode, t.IsActive, t.UseServicePercentage)).ToListAsync();
        }

        /// <summary>
        /// Builds each service with its schedule, slots and tariff data in a single projected
        /// query, which gives the desktop client the whole pricing picture in one call.
        /// </summary>
        public Task<List<DesktopServiceDto>> GetDesktopServices()
        {
            return _dbContext.Services.Where(t => !t.IsDeleted).Select(t => new DesktopServiceDto(t.Id,
                t.Title,
                t.Icps,
                t.BarCode,
                t.PackageCode,
                t.IsActive,
                t.UseServicePercentage,
                new RateScheduleDto(t.RateSchedule.Id,
                t.RateSchedule.TimingStep,
                t.RateSchedule.TimingMode,
                t.RateSchedule.MinimumDuration,
                t.RateSchedule.RateScheduleIntervals.Select(i => new RateScheduleItemDto(i.Day,
                i.Start,
                i.End,
                i.RateScheduleId,
                i.TariffId,
                i.Tariff.Price,
                i.Tariff.Title))))).ToListAsync();
        }

        public async Task<PaginationObject<GetServiceDto>> GetServices(int currentPage, int pageSize, string searchingString)
        {
            var query = _dbContext.Services.Where(c => !c.IsDeleted);

            if (!string .IsNullOrWhiteSpace(searchingString))
            {
                // ILike is PostgreSQL's case-insensitive LIKE, and the surrounding % signs match
                // the text anywhere in the title.
                query = query.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }

            var nq = query.Select(t => new GetServiceDto(t.Id,
                t.Title,
                t.Icps,
                t.BarCode,
                t.PackageCode,
                t.IsActive,
                t.UseServicePercentage));

            // The count runs on the filtered query before paging, so ItemsCount is the total
            // across all pages; page 3 with size 10 skips 20 rows and takes the next 10.
            var result = new PaginationObject<GetServiceDto>
            {
                ItemsCount = await query.CountAsync(),
                Items = await nq.Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync()
            };

            return result;
        }

        /// <summary>
        /// The callback runs after Add and before saving, so edits it makes to the tracked service
        /// are stored in the same save.
        /// </summary>
        public async Task Create(ServiceRequestDto serviceDto, Action<Service> beforeSave = null)
        {
            var service = _mapper.Map<Service>(serviceDto);
            // The schedule's slots come as RateScheduleItems, a name the mapper does not match.
            service.RateSchedule.RateScheduleIntervals = serviceDto.RateSchedule.RateScheduleItems?
                .Select(t => new RateScheduleInterval { Day = t.Day, Start = t.Start, End = t.End, TariffId = t.TariffId })
                .ToList();

            // Keeps only the hours and minutes, so 00:45:30 is stored as 00:45:00.
            if (service.RateSchedule.MinimumDuration.HasValue)
            {
                service.RateSchedule.MinimumDuration = new TimeSpan(service.RateSchedule.MinimumDuration.Value.Hours,
                    service.RateSchedule.MinimumDuration.Value.Minutes, 0);
            }

            _dbContext.Services.Add(service);
            beforeSave?.Invoke(service);
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Scalar fields are copied onto the loaded entities, while schedule slots are only
        /// retargeted to new tariffs and never added or removed.
        /// </summary>
        public async Task Update(ServiceRequestDto serviceDto, Action<Service> beforeSave = null)
        {
            var service = await _dbContext.Services.FirstOrDefaultAsync(t => t.Id == serviceDto.Id);

            service.Title = serviceDto.Title;
            service.IsActive = serviceDto.IsActive;
            service.PackageCode = serviceDto.PackageCode;
            service.Icps = serviceDto.Icps;
            service.BarCode = serviceDto.BarCode;
            service.UseServicePercentage = serviceDto.UseServicePercentage;

            var rateSchedule = await _dbContext.RateSchedules.FirstOrDefaultAsync(t => t.Id == serviceDto.RateSchedule.Id);
            rateSchedule.MinimumDuration = serviceDto.RateSchedule.MinimumDuration;
            rateSchedule.TimingStep = serviceDto.RateSchedule.TimingStep;
            rateSchedule.TimingMode = serviceDto.RateSchedule.TimingMode;
            if (serviceDto.RateSchedule.MinimumDuration.HasValue)
            {
                rateSchedule.MinimumDuration = new TimeSpan(service.RateSchedule.MinimumDuration.Value.Hours,
                    service.RateSchedule.MinimumDuration.Value.Minutes, 0);
            }

            foreach (var item in serviceDto.RateSchedule.RateScheduleItems)
            {
                // A slot is matched by schedule, day, start and end together, so a request item
                // whose times differ from every stored slot changes nothing.
                var interval = await _dbContext.RateScheduleIntervals.FirstOrDefaultAsync(t =>
                    t.RateScheduleId == rateSchedule.Id && t.Day == item.Day && t.End == item.End && t.Start == item.Start);

                if (interval != null)
                {
                    interval.TariffId = item.TariffId;
                }
            }

            // The callback sees the service after the request fields are copied but before it is
            // saved.
            beforeSave?.Invoke(service);
            _dbContext.Services.Update(service);
            _dbContext.RateSchedules.Update(rateSchedule);
            await _dbContext.SaveChangesAsync();
        }

        public async Task Delete(int id)
        {
            var entity = await _dbContext.Services.FindAsync(id);
            // This is a soft delete, so the list queries above stop returning the service while
            // the row and its schedule stay in the table.
            entity.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
        }

        public async Task<Service> GetById(int id)
        {
            // This lookup does not filter out deleted services. The entity is not tracked, so
            // editing it has no effect on a later SaveChangesAsync.
            return await _dbContext.Services.AsNoTracking().FirstOrDefaultAsync(t => t.Id == id);
        }
    }
}
