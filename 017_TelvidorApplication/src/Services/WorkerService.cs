/*
 * Manages workers for login, listing and editing through the database context, with
 * IWorkerImageService storing and removing photo files. Deleted workers stay as rows with
 * IsDeleted set, and every query here filters them out, which also limits the code-uniqueness
 * checks to active workers. CreateWorker and UpdateWorker share Set to copy DTO fields.
 * UpdateWorker must clear the old permission rows first because Set only appends. Each write ends
 * with one SaveChangesAsync, so field, permission and image-path changes commit together.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Common.Services;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Mapster;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public class WorkerService : IWorkerService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IWorkerImageService _imageService;

        public WorkerService(TelviDorDbContext dbContext, IWorkerImageService imageService)
        {
            _dbContext = dbContext;
            _imageService = imageService;
        }

        /// <summary>
        /// Deleted workers cannot log in. The Can* flags are copied from the worker as they are; the
        /// named permissions come from its WorkerPermission rows.
        /// </summary>
        public async Task<Result<AuthWorkerDto>> Login(string code)
        {
            // A blank code gets the same answer as an unknown one, so callers cannot tell the two
            // apart.
            if (string.IsNullOrWhiteSpace(code))
            {
                return Result<AuthWorkerDto>.CreateFail(Constants.EntityNotFound);
            }

            var worker = await _dbContext.Workers.AsNoTracking().Include(t => t.Permissions)
                .FirstOrDefaultAsync(t => !t.IsDeleted && t.Code == code);
            if (worker == null)
            {
                return Result<AuthWorkerDto>.CreateFail(Constants.EntityNotFound);
            }

            // Mapster maps by matching property names. Permissions is then set by hand to the
            // permission names, so rows named A and B give ["A", "B"].
            var authWorker = worker.Adapt<AuthWorkerDto>();
            authWorker.Permissions = worker.Permissions.Select(t => t.Name).ToList();
            return Result<AuthWorkerDto>.CreateSuccess(authWorker);
        }

        /// <summary>
        /// The page carries the permissions, so a worker edited from it is sent back with them.
        /// </summary>
        public async Task<PaginationObject<Worker>> GetWorkers(int currentPage, int pageSize, string searchingString)
        {
            var items = _dbContext.Workers.Where(t => !t.IsDeleted);
            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike is a PostgreSQL case-insensitive match; wrapping the text in % finds it
                // anywhere in the name.
                items = items.Where(t => EF.Functions.ILike(t.Name, $"%{searchingString}%"));
            }

            // The count is taken on the filtered query before paging. Pages are 1-based: page 3
            // with size 20 skips 40 rows and takes the next 20.
            return new PaginationObject<Worker>
            {
                ItemsCount = await items.CountAsync(),
                Items = await items.OrderBy(t => t.Name).Skip((currentPage - 1) * pageSize).Take(pageSize)
                    .Include(t => t.Permissions).AsNoTracking().ToListAsync()
            };
        }

        public async Task<IEnumerable<Worker>> GetAll()
        {
            return await _dbContext.Workers.AsNoTracking().Where(t => !t.IsDeleted).OrderBy(t => t.Name).ToListAsync();
        }

        public async Task<IEnumerable<CourierDto>> GetCouriers()
        {
            // The projection runs in SQL, so only the listed columns are read. Car data comes
            // through the Courier navigation.
            return await _dbContext.Workers.AsNoTracking().Where(t => !t.IsDeleted && t.WorkerType == WorkerType.Courier)
                .Select(t => new CourierDto
                {
                    Id = t.Id,
                    Name = t.Name,
                    Photo = t.ImagePath,
                    PhoneNumber = t.PhoneNumber,
                    CarTittle = t.Courier.CarTittle,
                    PlateNumber = t.Courier.CarPlateNumber
                }).ToListAsync();
        }

        public async Task<Result> CreateWorker(WorkerDto dto)
        {
            // Codes must be unique only among workers that are not deleted.
            if (await _dbContext.Workers.AnyAsync(t => !t.IsDeleted && t.Code == dto.Code))
            {
                return Result.CreateFail(Constants.SameWorkerCodeError);
            }

            // The list must exist before Set runs, because Set adds the permission rows to it.
            var worker = new Worker { Permissions = new List<WorkerPermission>() };
            Set(dto, worker);
            // The image service returns the stored path and its hash together.
            if (dto.ImageBytes is { Length: > 0 })
            {
                (worker.ImagePath, worker.ImageHash) = _imageService.SaveImage(dto.ImageBytes, Path.GetExtension(dto.ImageName));
            }

            _dbContext.Workers.Add(worker);
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// The permissions are replaced wholesale by the ones sent. The image is touched only when
        /// ImageChanged is set; a change without bytes leaves the worker without an image.
        /// </summary>
        public async Task<Result> UpdateWorker(WorkerDto dto)
        {
            // Permissions are loaded so that RemoveRange below can delete the existing rows.
            var worker = await _dbContext.Workers.Include(t => t.Permissions).FirstOrDefaultAsync(t => t.Id == dto.Id && !t.IsDeleted);
            if (worker == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            // The worker itself is excluded, so it may keep its own code.
            if (await _dbContext.Workers.AnyAsync(t => !t.IsDeleted && t.Code == dto.Code && t.Id != dto.Id))
            {
                return Result.CreateFail(Constants.SameWorkerCodeError);
            }

            _dbContext.WorkerPermissions.RemoveRange(worker.Permissions);
            Set(dto, worker);
            if (dto.ImageChanged)
            {
                // The old file is removed and both fields are cleared before any new image is
                // saved.
                _imageService.DeleteImages(new[] { worker.ImagePath });
                (worker.ImagePath, worker.ImageHash) = (null, null);
                if (dto.ImageBytes is { Length: > 0 })
                {
                    (worker.ImagePath, worker.ImageHash) = _imageService.SaveImage(dto.ImageBytes, Path.GetExtension(dto.ImageName));
                }
            }

            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Soft delete: the row stays for the orders and shifts that name the worker.
        /// </summary>
        public async Task<Result> DeleteWorker(int id)
        {
            var worker = await _dbContext.Workers.FirstOrDefaultAsync(t => t.Id == id && !t.IsDeleted);
            if (worker == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            // Only the flag changes; the worker then drops out of every query here.
            worker.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Copies the DTO onto the worker. Courier is always replaced with a new object built from
        /// the car fields, whatever the worker type, and a null permission list adds nothing.
        /// </summary>
        private static void Set(WorkerDto dto, Worker worker)
        {
            worker.Name = dto.Name;
            worker.Code = dto.Code;
            worker.SwipeCardCode = dto.SwipeCardCode;
            worker.Percent = dto.Percent;
            worker.PhoneNumber = dto.PhoneNumber;
            worker.WorkerType = dto.WorkerType;
            worker.Courier = new Courier { CarTittle = dto.CarTitle, CarPlateNumber = dto.CarPlate };
            foreach (var permission in dto.Permissions ?? Enumerable.Empty<string>())
            {
                worker.Permissions.Add(new WorkerPermission { Name = permission });
            }
        }
    }
}
