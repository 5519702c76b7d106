/*
 * Serves tariffs and their modifications from the database context as DTOs, and creates, updates
 * and soft-deletes them. Deletion is logical: rows get IsDeleted set, and every read here filters
 * out deleted tariffs and deleted modifications. Writes map incoming DTOs to entities through
 * Mapster and persist all changes with a single SaveChangesAsync call per operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using MapsterMapper;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public class TariffService : ITariffService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IMapper _mapper;


        public TariffService(TelviDorDbContext dbContext, IMapper mapper)
        {
            _dbContext = dbContext;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns every non-deleted tariff in one query, without paging, with only its non-deleted
        /// modifications projected alongside.
        /// </summary>
        public Task<List<TariffDto>> GetAllTariffs() =>
            _dbContext.Tariffs
                .Where(t => !t.IsDeleted)
                .Select(t => new TariffDto(
                    t.Id,
                    t.Title,
                    t.Price,
                    t.TariffModifications.Where(f => !f.IsDeleted).Select(m => new TariffModificationDto(m.Id, m.Title,
                        m.Price, m.TariffId))))
                .ToListAsync();


        public async Task<PaginationObject<TariffDto>> GetTariffs(int currentPage, int pageSize,
            string searchingString)
        {
            var dbQuery = _dbContext.Tariffs
                .Where(c => !c.IsDeleted);

            // ILike wraps the text in % wildcards, so it matches any title containing it without
            // regard to case; a blank or whitespace search applies no filter.
            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                dbQuery = dbQuery.Where(x =>
                    EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }


            var query = dbQuery
                .Select(t => new TariffDto(
                    t.Id,
                    t.Title,
                    t.Price,
                    t.TariffModifications.Where(f => !f.IsDeleted).Select(m => new TariffModificationDto(m.Id, m.Title,
                        m.Price, m.TariffId))));

            // The count runs on the filtered query, so ItemsCount is the total across all pages.
            // Pages are 1-based: currentPage 3 with pageSize 10 skips 20 rows and takes the next
            // 10.
            var result = new PaginationObject<TariffDto>
            {
                ItemsCount = await dbQuery.CountAsync(),
                Items = await query.Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync()
            };


            return result;
        }

        public async Task Create(TariffDto tariffDto)
        {
            var tariffDb = _mapper.Map<Tariff>(tariffDto);

            _dbContext.Tariffs.Add(tariffDb);

            await _dbContext.SaveChangesAsync();
        }

        public async Task Update(UpdateTariffDto tariffDto)
        {
            var tariff = _mapper.Map<Tariff>(tariffDto);

            // Removed modifications are loaded and flagged as deleted rather than removed; ids
            // that are not found are ignored.
            foreach (int id in tariffDto.RemovedTariffModificationsIdList)
            {
                var tariffModification = await _dbContext.TariffModifications.FindAsync(id);

                if (tariffModification is not null)
                {
                    tariffModification.IsDeleted = true;
                }
            }

            // An Id of 0 marks a new modification to insert. Any other Id is attached as modified,
            // so all its mapped fields overwrite the stored row.
            foreach (var tariffModification in tariff.TariffModifications)
            {
                if (tariffModification.Id == 0)
                {
                    _dbContext.TariffModifications.Add(tariffModification);
                }
                else
                {
                    _dbContext.TariffModifications.Update(tariffModification);
                }
            }

            // Removals, inserts and updates are tracked first, so this single save commits them
            // together with the tariff.
            _dbContext.Tariffs.Update(tariff);

            await _dbContext.SaveChangesAsync();
        }

        public async Task<Result> Delete(int id)
        {
            var tariff = await _dbContext.Tariffs.FindAsync(id);

            // A tariff still referenced by a rate schedule interval whose service is not deleted
            // cannot be deleted, and a fail result is returned instead.
            var any = await _dbContext.RateScheduleIntervals.AnyAsync(t =>
                t.TariffId == id && !t.RateSchedule.Service.IsDeleted);

            if (any)
            {
                return Result.CreateFail(Constants.TariffAlreadyBoundToService, null);
            }

            tariff.IsDeleted = true;

            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }


        /// <summary>
        /// Lists the non-deleted modifications of one tariff.
        /// </summary>
        public async Task<IEnumerable<TariffModificationDto>> GetTariffModifications(int tariffId) =>
            await _dbContext.TariffModifications
                .Where(f => !f.IsDeleted && f.TariffId == tariffId)
                .Select(f => new TariffModificationDto(f.Id, f.Title, f.Price, f.TariffId))
                .ToListAsync();
    }
}
